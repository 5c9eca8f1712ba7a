using Garroza.Tiptoi.Common;

namespace TiptoiLib.Common
{

    /// <summary>
    /// Use this class to ensure <c>CalculatePostSerializationValues()</c> will be called on every
    /// instance of classes declaring <c>[JsonSerializable(true)]</c>
    /// .
    /// </summary>
    public static class JsonSerializableFactory<T> where T : JsonSerializable<T>, new()
    {
        /// <summary>
        /// Always parse through here rather than JsonSerializable&lt;T&gt;.FromJson directly, so
        /// derived values are computed before anyone reads the object.
        /// </summary>
        public static T FromJson(string json)
        {
            var obj = JsonSerializable<T>.FromJson(json);
            // Runs after deserialization because the derived values depend on fields that only the
            // JSON fills in.
            obj.CalculatePostSerializationValues();
            return obj;
        }
    }

}
