/*
 * Holds a pathfinding grid built from the octree passed to the constructor, and exposes it for
 * other code to read or replace.
 */
using Nucleus.AI.AStar;
using Microsoft.Xna.Framework;
using Nucleus.Physics3D;

namespace Nucleus
{
    /// <summary>
    /// A* pathfinding
    /// </summary>
    public class AStarInActor : IAStarInActor
    {
        private OCTree octree;

        public AStarInActor(OCTree octree)
        {
            Pathfinding = new PathfindingGrid(new Point(50, 50), Vector2.One, 1, Vector3.Zero, Vector3.Zero, octree);
        }

        public PathfindingGrid Pathfinding { get; set; }

        public void Update(Vector3 position)
        {

        }
    }
}
