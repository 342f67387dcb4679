using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Physics3D;

namespace Nucleus
{
  /// <summary>
  /// An OCTreeFile contains all the OCTreeNodes. It is used for read/write serialization.
  /// </summary>
  public class OCTreeFile
  {
    /// <summary>
    /// The node list starts empty.
    /// </summary>
    public List<OCTreeNode> OCTreeNodes { get; set; }
    /// <summary>
    /// The OCTreeData object for this octree file.
    /// </summary>
    public OCTreeData OCTreeData { get; set; }
    /// <summary>
    /// The total amount of OCTreeNodes in the file.
    /// </summary>
    public int TotalOCTreeNodes;

    public OCTreeFile()
    {
      OCTreeNodes = new List<OCTreeNode>();
      OCTreeData = new OCTreeData();
    }
  }
}
