namespace Nucleus.AI.AStar
{
	/// <summary>
	/// Search node holding F as the sum of the G and H scores, with a parent link for walking the
	/// path back.
	/// </summary>
	public class Node
	{  
	    /// <summary>
	    /// Scoring of this node
	    /// </summary>
	    public int F { get; set; }

	    /// <summary>
	    /// G Heuristic component
	    /// </summary>
	    public int G { get; set; }

	    /// <summary>
	    /// H Heuristic component
	    /// </summary>
	    public int H { get; set; }

        /// <summary>
        /// Point equivalent of position
        /// </summary>
        public Microsoft.Xna.Framework.Point Point {get;set;}

	    /// <summary>
	    /// Parent node
	    /// </summary>
	    public Node Parent { get; set; }

	    /// <summary>
	    /// Position of node on grid
	    /// </summary>
	    public Microsoft.Xna.Framework.Vector3 Position { get; set; }
	}
}
