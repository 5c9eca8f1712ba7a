/*
 * Immutable record of a pen's firmware descriptor and version, initialization state, MCU,
 * language, generation and serial number. Equals, GetHashCode and ToString each cover the same
 * seven members. Two objects built from the same values are therefore interchangeable as
 * dictionary keys or set entries.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.PenAccess
{
    public class PenLogFile : IEquatable<PenLogFile>
    {

        public const string MCU3201 = "3201";
        public const string MCU3202N = "3202N";
        public const string MCU3203L = "3203L";
        public const string MCU3205L = "3205L";
        public const string LANGUAGE_DESCRIPTOR_ITALIAN = "ITALIA";
        public const string LANGUAGE_PRE = "PRE";
        public const string FWMT = "MT";
        public const string FWPRE = "pre";
        
        /// <summary>
        /// Each property is get-only and set once in the constructor, so the hash cannot change
        /// after construction.
        /// </summary>
        public string FirmwareDescriptor { get; }
	
        public int FirmwareVersion { get; }
	
        public bool IsInitialized { get; }
	
        public string Mcu { get; }
	
        public Language Language { get; }
	
        public Generation Generation { get; }
	
        public string SerialNumber { get; }
        
        public PenLogFile(string firmwareDescriptor, int firmwareVersion,
            bool isInitialized, string mcu, Language language, Generation generation,
            string serialNumber)
        {
            FirmwareDescriptor = firmwareDescriptor;
            FirmwareVersion = firmwareVersion;
            IsInitialized = isInitialized;
            Mcu = mcu;
            Language = language;
            Generation = generation;
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Strings are compared ordinally, and a null on both sides counts as equal.
        /// </summary>
        public bool Equals(PenLogFile other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(FirmwareDescriptor, other.FirmwareDescriptor) &&
                   FirmwareVersion == other.FirmwareVersion && IsInitialized == other.IsInitialized &&
                   string.Equals(Mcu, other.Mcu) && Language == other.Language &&
                   Generation == other.Generation && string.Equals(SerialNumber, other.SerialNumber);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a subclass instance is not equal to a plain
            // PenLogFile with the same values.
            return obj.GetType() == GetType() && Equals((PenLogFile) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor wrap on overflow instead of throwing; null
            // strings contribute 0.
            unchecked
            {
                var hashCode = FirmwareDescriptor != null ? FirmwareDescriptor.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ FirmwareVersion;
                hashCode = (hashCode * 397) ^ IsInitialized.GetHashCode();
                hashCode = (hashCode * 397) ^ (Mcu != null ? Mcu.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int) Language;
                hashCode = (hashCode * 397) ^ (int) Generation;
                hashCode = (hashCode * 397) ^ (SerialNumber != null ? SerialNumber.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override string ToString()
        {
            // Produces text like "{FirmwareDescriptor=..., FirmwareVersion=..., ...}"; the doubled
            // braces emit literal braces.
            return $"{{{nameof(FirmwareDescriptor)}={FirmwareDescriptor}, {nameof(FirmwareVersion)}={FirmwareVersion}, {nameof(IsInitialized)}={IsInitialized}, " +
                   $"{nameof(Mcu)}={Mcu}, {nameof(Language)}={Language}, {nameof(Generation)}={Generation}, {nameof(SerialNumber)}={SerialNumber}}}";
        }
    }
}
