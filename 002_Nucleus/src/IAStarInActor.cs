/*
 * Lets an actor hold a PathfindingGrid and update it from a 3D position.
 */
using Nucleus;
using Nucleus.AI.AStar;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface IAStarInActor
    {
        PathfindingGrid Pathfinding
        {
            get;
            set;
        }

        void Update(Vector3 position);
    }
}
