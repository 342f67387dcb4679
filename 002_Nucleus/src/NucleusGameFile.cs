namespace Nucleus
{
    /// <summary>
    /// a nucleus game file
    /// </summary>
    public class NucleusGameFile
    {
        /// <summary>
        /// This type holds no data.
        /// </summary>
        public NucleusGameFile()
        {
            
        }
    }
}
