using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering
{
  /// <summary>
  /// Default option occlusion culler.
  /// </summary>
  public class DefaultOcclusionCuller : IOcclusionCuller
  {
    /// <summary>
    /// Whether the culler is enabled.
    /// </summary>
    public bool Enabled { get; set; }
    /// <summary>
    /// Applies the options specified in a given RenderingOptions object.
    /// </summary>
    /// <param name="options"></param>
    public void ApplyOptions(RenderingOptions options)
    { }
    /// <summary>
    /// Resets the culler.
    /// </summary>
    public void Reset()
    { }
  }
}
