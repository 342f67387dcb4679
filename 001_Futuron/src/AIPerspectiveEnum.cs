/*
 * Declares the two values, Global and Direction, that AI code chooses between.
 */
using Microsoft.Xna.Framework;

namespace Futuron
{
    public enum AIPerspectiveEnum { Global, Direction}
}
