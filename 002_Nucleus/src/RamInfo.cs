/*
 * Holds one memory size as text in bytes, megabytes and gigabytes.
 */
namespace Nucleus
{
    public class RamInfo
    {
        public string SizeBytes, SizeMBytes, SizeGBytes;

        public RamInfo()
        {
        }
    }
}
