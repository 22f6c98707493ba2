// Stand-in for Android.OS.Bundle: a typed key/value bag.
namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new();
        internal int Count => values.Count;
        internal void Put(string key, object value) => values[key] = value;

        public void PutString(string key, string value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public bool GetBoolean(string key) => values.TryGetValue(key, out var v) && v is bool b && b;
        public long GetLong(string key) => values.TryGetValue(key, out var v) && v is long l ? l : 0;

        /// <summary>
        /// Lists the pairs bare, whereas Android's Bundle.toString wraps the map as Bundle[{...}].
        /// </summary>
        public override string ToString() => string.Join(", ", values.Select(kv => $"{kv.Key}={kv.Value}"));
    }
}
