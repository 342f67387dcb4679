/*
 * Reads and writes a binary language file holding a culture name and named databases of keyed
 * entries, each with a commentary and a value. The layout is the eight header characters NUKELANG,
 * the float version, the culture string, a database count, then for each database its name, an
 * entry count and each entry's key, commentary and value. Deserialize reads the same sequence in
 * the same order, so the two methods must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Nucleus
{
    public class LanguageFile
    {
        public Dictionary<string, LanguageDatabase> Databases { get; set; }

        public string Culture { get; set; }

        /// <summary>
        /// Deserialize refuses files whose stored version is larger than this and accepts equal or
        /// smaller ones.
        /// </summary>
        public const float Version=0.1f;

        public LanguageFile()
        {
            Databases = new Dictionary<string, LanguageDatabase>();
        }

        public static void Serialize(LanguageFile file, Stream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            
            // write NUKELANG
            writer.Write('N');
            writer.Write('U');
            writer.Write('K');
            writer.Write('E');
            writer.Write('L');
            writer.Write('A');
            writer.Write('N');
            writer.Write('G');

            writer.Write(Version);

            // An empty culture is replaced on the passed object itself, not only in the stream, so
            // the caller sees en-us afterwards.
            if (String.IsNullOrEmpty(file.Culture))
            {
                file.Culture = "en-us";
            }

            // BinaryWriter writes each string with a length prefix, which ReadString relies on to
            // find where it ends.
            writer.Write(file.Culture);

            // Write Lang file data

            //databases amount
            writer.Write(file.Databases.Count);

            for (int i = 0; i < file.Databases.Count; i++)
            {
                // ElementAt walks the dictionary from the start on each pass; the written order is
                // the dictionary's enumeration order.
                KeyValuePair<string, LanguageDatabase> pair = file.Databases.ElementAt(i);
                // database name
                writer.Write(pair.Key);
                // amount of language data objects
                writer.Write(pair.Value.Data.Count);

                for (int j = 0; j < pair.Value.Data.Count; j++)
                {
                    KeyValuePair<string, LanguageData> data = pair.Value.Data.ElementAt(j);

                    // Key
                    writer.Write(data.Key);

                    // Null commentary and value are written as empty strings, so a round trip
                    // turns nulls into empty strings.
                    writer.Write(String.IsNullOrEmpty(data.Value.Commentary) ? "" : data.Value.Commentary);
                    writer.Write(String.IsNullOrEmpty(data.Value.Value) ? "" : data.Value.Value);
                }
            }
        }

        public static LanguageFile Deserialize(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            // read NUKELANG
            char a = reader.ReadChar();
            char b = reader.ReadChar();
            char c = reader.ReadChar();
            char d = reader.ReadChar();
            if (a != 'N' || b != 'U' || c != 'K' || d != 'E')
            {
                throw new Exception("Wrong header, not a Nucleus File.");
            }

            char e = reader.ReadChar();
            char f = reader.ReadChar();
            // The variable a is reused to hold the seventh header character.
            a = reader.ReadChar();
            char g = reader.ReadChar();
            if (e != 'L' || f != 'A' || a != 'N' || g != 'G')
            {
                throw new Exception("Wrong header, not a Nucleus Language File. You may be trying to load another Nucleus File as a Language.");
            }

            LanguageFile file = new LanguageFile();

            float fileversion = reader.ReadSingle();

            if (fileversion > Version)
            {
                throw new NotSupportedException("File was saved with a newer version. Cannot load.");
            }

            string culture = reader.ReadString();
            file.Culture = culture;

            // databases
            int databascount = reader.ReadInt32();

            for (int dbindex = 0; dbindex < databascount; dbindex++)
            {
                // database name
                string dbname = reader.ReadString();

                LanguageDatabase database = new LanguageDatabase();
                // Dictionary.Add throws ArgumentException if a database name or an entry key
                // appears twice in the stream.
                file.Databases.Add(dbname, database);

                int datacount = reader.ReadInt32();

                for (int dataindex = 0; dataindex < datacount; dataindex++)
                {
                    string key = reader.ReadString();
                    string commentary = reader.ReadString();
                    string value = reader.ReadString();

                    LanguageData data = new LanguageData();
                    data.Commentary = commentary;
                    data.Value = value;

                    database.Data.Add(key, data);
                }
            }

            return file;
        }
    }
}
