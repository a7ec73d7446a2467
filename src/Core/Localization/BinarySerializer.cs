using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Core.Localization
{
    /// <summary>
    /// Reads and writes a translation table file. Layout (BinaryReader/BinaryWriter, little-endian):
    /// string language code, int32 version, int32 entry count, then per entry string key and
    /// string text. A string is its UTF-8 byte length as a 7-bit encoded integer (7 bits per byte,
    /// low bits first, high bit set on every byte but the last) followed by the bytes.
    /// </summary>
    public static class BinarySerializer
    {
        public static void Deserialize(byte[] bytes, out string language, out LanguageVersion version, out IDictionary<string, string> translations)
        {
            using (var reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
            {
                language = reader.ReadString();
                version = new LanguageVersion(reader.ReadInt32());
                int count = reader.ReadInt32();
                var table = new Dictionary<string, string>(count);
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    table[key] = reader.ReadString();
                }

                translations = table;
            }
        }

        public static byte[] Serialize(string language, LanguageVersion version, IDictionary<string, string> translations)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(language ?? string.Empty);
                writer.Write(version != null ? version.Version : 0);
                writer.Write(translations.Count);
                foreach (KeyValuePair<string, string> entry in translations)
                {
                    writer.Write(entry.Key);
                    writer.Write(entry.Value ?? string.Empty);
                }
            }

            return stream.ToArray();
        }
    }
}
