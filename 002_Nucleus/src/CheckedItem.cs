/*
 * Pairs any object with a checked flag.
 */
namespace Nucleus
{
    public class CheckedItem
    {
        public object Item { get; set; }
        public bool Checked { get; set; }
    }
}
