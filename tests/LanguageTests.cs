/*
 * Checks the language system at two levels: the binary language file and the language manager. The
 * file is written to a stream and read back, and its header checks are tested. The manager
 * registers a file path per culture, loads one culture at a time and serves strings by database
 * and key; it runs inside the shared engine fixture, and its test changes the thread's current
 * culture and restores it at the end.
 */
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
            // Serialize leaves the stream at its end; without rewinding, Deserialize would start
            // reading after the written bytes.
            stream.Position = 0;
            LanguageFile read = LanguageFile.Deserialize(stream);

            // Culture was never set before writing, yet it reads back as en-us; the null
            // Commentary likewise comes back as an empty string.
            Assert.Equal("en-us", read.Culture);
            Assert.Equal("Play", read.Databases["menus"].GetString("play"));
            Assert.Equal("", read.Databases["menus"].GetData("play").Commentary);
        }

        [Fact]
        public void LanguageFileRejectsOtherNucleusFilesAndNewerVersions()
        {
            MemoryStream other = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(other);
            // A header is an eight-character tag written one byte per character, then a float
            // version. A different tag must fail with a plain Exception whose message contains
            // Language, since Assert.Throws matches the exact type.
            foreach (char c in "NUKEFONT") writer.Write(c);
            writer.Write(0.1f);
            other.Position = 0;
            Assert.Contains("Language", Assert.Throws<Exception>(() => LanguageFile.Deserialize(other)).Message);

            MemoryStream newer = new MemoryStream();
            writer = new BinaryWriter(newer);
            foreach (char c in "NUKELANG") writer.Write(c);
            // The expected tag with version 0.2 is refused with NotSupportedException instead.
            writer.Write(0.2f);
            newer.Position = 0;
            Assert.Throws<NotSupportedException>(() => LanguageFile.Deserialize(newer));
        }
    }
}

namespace Tests
{
    [Xunit.Collection("Engine")]
    public class LanguageManagerTests
    {
        private readonly EngineFixture fx;

        public LanguageManagerTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void LanguageManagerLoadsTheCultureFileAndLooksUpStrings()
        {
            fx.WithCore(core =>
            {
                var manager = core.LanguageManager;
                // Registered as EN-US but loaded as en-us below, so culture names are matched
                // without regard to case.
                manager.AddCulture("EN-US", "language\\en-us\\futuron.nlang");
                manager.AddCulture("pt-br", "language\\pt-br\\futuron.nlang");
                manager.LoadLanguage("en-us");
                string english = manager.GetString("menus", "instalar");
                manager.LoadLanguage("pt-br");
                Assert.NotEqual(english, manager.GetString("menus", "instalar"));
                Assert.Equal(manager.GetString("menus", "instalar"), manager.GetDatabase("menus").GetString("instalar"));
                // A missing key yields the #NO_LANG marker, while a missing database or an
                // unregistered culture throws KeyNotFoundException.
                Assert.Equal("#NO_LANG", manager.GetDatabase("menus").GetString("no such key"));
                Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => manager.GetDatabase("no such database"));
                Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => manager.LoadLanguage("fr-fr"));

                var culture = System.Globalization.CultureInfo.CurrentCulture;
                try
                {
                    // en-GB has no file registered, yet the parameterless load ends on the English
                    // strings.
                    System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
                    manager.LoadLanguage();
                    Assert.Equal(english, manager.GetString("menus", "instalar"));
                    // A machine with no locale (C/POSIX) runs under the invariant culture, whose
                    // name is empty: the default culture is loaded.
                    System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                    manager.DefaultCulture = "pt-br";
                    manager.LoadLanguage();
                    Assert.NotEqual(english, manager.GetString("menus", "instalar"));
                }
                finally
                {
                    // Restored in finally so a failed assertion cannot leave the rest of the run
                    // on this thread under another culture.
                    System.Globalization.CultureInfo.CurrentCulture = culture;
                }
            });
        }
    }
}
