/*
 * Holds either one value or nothing, and can only be created through Of, OfNullable and Empty
 * because both constructors are private. Get throws on an empty instance while GetOrElse
 * substitutes a fallback. For equality and hashing, two empty instances are equal, and present
 * values are compared with object.Equals.
 */
using System;

namespace Garroza.Tiptoi.Common
{
    public class Optional<T>
    {
        public bool IsPresent { get; private set; }

        private T value;

        private Optional()
        {
            IsPresent = false;
        }

        private Optional(T value)
        {
            this.value = value;
            IsPresent = true;
        }

        public static Optional<T> Of(T source)
        {
            // For non-nullable value types such as int this check cannot be true, so Of accepts
            // every such value.
            if (source == null) 
                throw new InvalidOperationException("Source is null. Call 'Optional.OfNullable' if you want to create an empty Optional from a potentially null source.");
            
            return new Optional<T>(source);
        }

        public static Optional<T> OfNullable(T source)
        {
            if (source == null) 
                return Empty();
            
            return Of(source);
        }

        public static Optional<T> Empty()
        {
            return new Optional<T>();
        }

        public T Get()
        {
            if (!IsPresent) 
                throw new InvalidOperationException("Cannot call get on empty Optional. Call 'Optional.GetOrElse' to provide an alternative.");
            
            return value;
        }

        public T GetOrElse(T alternative)
        {
            if (!IsPresent) 
                return alternative;
            
            return value;
        }

        public override bool Equals(object obj)
        {
            return obj is Optional<T> && Equals((Optional<T>) obj);
        }

        public bool Equals(Optional<T> other)
        {
            // Both present: compared by value; otherwise equal only when both are empty.
            if (IsPresent && other.IsPresent)
                return object.Equals(value, other.value);
            
            return IsPresent == other.IsPresent;
        }

        public override int GetHashCode()
        {
            var hashCode = -585798010;
            hashCode = hashCode * -1521134295 + IsPresent.GetHashCode();
            // The value's hash is mixed in only when present, so equal Optionals give equal
            // hashes.
            if (IsPresent)
                hashCode = hashCode * -1521134295 + Get().GetHashCode();
            return hashCode;
        }
    }
}
