/*
 * Holds IEffect3D items as a plain List with no added behavior.
 */
using System.Collections.Generic;

namespace Nucleus
{
    public class Effect3DCollection : List<IEffect3D>
    {
        public Effect3DCollection()
        {

        }
    }
}
