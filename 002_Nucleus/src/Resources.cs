/*
 * Holds constant error messages for loading files. One message covers a header that is not a
 * Nucleus file. Others cover a Nucleus file of the wrong kind, loaded as a font, model or
 * language. A last one covers a file saved by a newer version.
 */
namespace Nucleus
{
    public static class Resources
    {
        public const string WrongHeaderNotNucleus = "Wrong header, not a Nucleus File.";
        public const string WrongHeaderNotNucleusFont = "Wrong header, not a Nucleus Font. You may be trying to load another Nucleus File as a Font.";
        public const string WrongHeaderNotNucleusModel = "Wrong header, not a Nucleus Model. You may be trying to load another Nucleus File as a Model.";
        public const string WrongHeaderNotNucleusLanguage = "Wrong header, not a Nucleus Language File. You may be trying to load another Nucleus File as a Language.";
        public const string ImporterOutdated = "File was saved with a newer version. Cannot load.";
    }
}
