/*
 * Quality levels with explicit values from Low = 1 up to MASTER = 5, so levels compare
 * numerically.
 */
namespace Nucleus
{
    public enum RenderingQuality
    {
        Low = 1,
        Medium = 2,
        High = 3,
        Ultra = 4,
        MASTER = 5
    }
}
