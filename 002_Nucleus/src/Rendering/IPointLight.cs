/*
 * Contract for a point light with a range and a size that can be picked and moved through IPicked.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering
{
    public interface IPointLight : IPicked
    {
        Vector3 Position { get; set; }
        float Range { get; set; }
        float Size { get; set; }
    }
}
