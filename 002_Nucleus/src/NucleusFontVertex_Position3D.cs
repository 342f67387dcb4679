/*
 * Adds an integer Point position to the NucleusFontVertex3D base.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class NucleusFontVertex_Position3D : NucleusFontVertex3D
    {
        public Point Position;

    }
}
