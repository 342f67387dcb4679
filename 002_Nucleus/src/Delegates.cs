/*
 * Three parameterless delegate types returning a bool, a string or an ISprite.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public delegate bool GetBool();
    public delegate string GetString();
    public delegate ISprite GetISprite();
}
