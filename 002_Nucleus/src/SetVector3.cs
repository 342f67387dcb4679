/*
 * Callback delegate that receives a single XNA Vector3 and returns nothing.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public delegate void SetVector3(Vector3 vector);
}
