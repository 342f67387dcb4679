/*
 * Extension methods that cast an int to ulong and pass it to MathUtil's power-of-two check or
 * rounding.
 */
using Nucleus;

namespace Nucleus {
    public static class IntExtensions {
        public static bool IsPowerOfTwo(this int val) {
            return MathUtil.IsPowerOfTwo((ulong)val);
        }

        public static int ToPowerOfTwo(this int val) {
            return (int)MathUtil.ConvertoToPowerOfTwo((ulong)val);
        }
    }
}
