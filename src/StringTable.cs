/*
 * Loads every string from an embedded resource once, on first use, and returns them by integer key
 * through Get; the resource name comes from Decode(0).
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringTable
{
    public static string Get(int offset)
    {
        return Store.Instance.Lookup(offset);
    }
    public static string Decode(int key)
    {
        char[] chars = "=</,+".ToCharArray();
        int index = chars.Length;
        while (--index >= 0)
        {
            // Each character is XORed with 127 and with key, so one call gives one name per key.
            chars[index] = (char)(chars[index] ^ 127 ^ key);
        }
        return new string(chars);
    }
    private delegate string Decoder(int key);
    private sealed class Store
    {
        private static readonly Decoder decoder;
        public static readonly Store Instance;
        private Dictionary<int, string> strings;
        /// <summary>
        /// decoder must be assigned before Instance, because the Store constructor calls it.
        /// </summary>
        static Store()
        {
            decoder = new Decoder(Decode);
            Instance = new Store();
        }
        private Store()
        {
            Assembly assembly = typeof(Store).GetTypeInfo().Assembly;
            Stream resource = assembly.GetManifestResourceStream(decoder(0));
            MemoryStream data = StreamHelper.ToMemoryStream(resource);
            long length = data.Length;
            BinaryReader reader = new BinaryReader(data);
            strings = new Dictionary<int, string>();
            while (data.Position < length)
            {
                // Key is the entry's start position plus 76, XORed with 27946; the entry at
                // position 0 gets 76 ^ 27946 = 28006. Positions only increase, so keys never
                // repeat.
                strings.Add(((int)data.Position + 76) ^ 27946, reader.ReadString());
            }
        }
        public string Lookup(int offset)
        {
            // An offset not in the table throws KeyNotFoundException.
            return strings[offset];
        }
    }
}
