using System;
using System.IO;
using Nucleus;
using Xunit;

namespace Tests
{
    public class LanguageTests
    {
        [Fact]
        public void LanguageFileRoundTripsDatabasesAndEntries()
        {
            LanguageFile file = new LanguageFile();
            LanguageDatabase menus = new LanguageDatabase();
            menus.Data.Add("play", new LanguageData { Value = "Play", Commentary = null });
            file.Databases.Add("menus", menus);

            MemoryStream stream = new MemoryStream();
            LanguageFile.Serialize(file, stream);
            stream.Position = 0;
            LanguageFile read = LanguageFile.Deserialize(stream);

            Assert.Equal("en-us", read.Culture);
            Assert.Equal("Play", read.Databases["menus"].GetString("play"));
            Assert.Equal("", read.Databases["menus"].GetData("play").Commentary);
        }

        [Fact]
        public void LanguageFileRejectsOtherNucleusFilesAndNewerVersions()
        {
            MemoryStream other = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(other);
            foreach (char c in "NUKEFONT") writer.Write(c);
            writer.Write(0.1f);
            other.Position = 0;
            Assert.Contains("Language", Assert.Throws<Exception>(() => LanguageFile.Deserialize(other)).Message);

            MemoryStream newer = new MemoryStream();
            writer = new BinaryWriter(newer);
            foreach (char c in "NUKELANG") writer.Write(c);
            writer.Write(0.2f);
            newer.Position = 0;
            Assert.Throws<NotSupportedException>(() => LanguageFile.Deserialize(newer));
        }
    }
}
