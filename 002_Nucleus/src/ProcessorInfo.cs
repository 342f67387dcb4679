
namespace Nucleus
{
    /// <summary>
    /// OEM attributes for a processor: Name, Clock, DataWidth 
    /// </summary>
    public class ProcessorInfo
    {
        /// <summary>
        /// All values are kept as text.
        /// </summary>
        public string Clock;
        public string DataWidth;
        public string Name;
        public string NumberOfCores;
        public string NumberOfLogicalProcessors;
    }
}
