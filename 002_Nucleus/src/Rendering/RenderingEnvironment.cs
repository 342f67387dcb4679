using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
  /// <summary>
  /// Environment in which a scene rendered. This contains things like fog color, etc.
  /// </summary>
  public class RenderingEnvironment
  {
    /// <summary>
    /// Fog values are stored as given; nothing here checks that FogStart is below FogEnd or that
    /// the color channels stay within 0 to 1.
    /// </summary>
    public Vector3 FogColor;
    public float FogStart;
    public float FogEnd;
    public bool FogEnabled;

    public RenderingEnvironment()
    {
    }
  }
}
