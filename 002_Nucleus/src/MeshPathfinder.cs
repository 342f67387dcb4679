/*
 * Finds a route across the world's walkable triangles by greedy best-first search. The start and
 * end points snap to the nearest navigation triangles. Each expanded node's neighbours that pass
 * the angle limit and lie within the widened radius go into an open list, and the open candidate
 * closest to the goal is expanded next. Find resets the open list, the closed list and the
 * breadcrumbs on each call, so one instance serves one search at a time. The result is a
 * dictionary keyed by node ID, rebuilt by following Parent links back from the last node reached,
 * and the debug drawing methods also read it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public class MeshPathfinder
    {
        #region Fields

        private World world;
        private MeshNode startNode;
        private MeshNode endNode;
        private float radius;
        /// <summary>
        /// Holds the last route found; Find replaces it, and the breadcrumb debug draws read it.
        /// </summary>
        private Dictionary<string, MeshPath> breadcrumbs = new Dictionary<string, MeshPath>();

        /// <summary>
        /// Holds candidates that have been found but not yet expanded, keyed by node ID so a node
        /// is queued at most once.
        /// </summary>
        Dictionary<string, MeshPath> openList = new Dictionary<string, MeshPath>();
        /// <summary>
        /// Holds nodes already expanded; a node found here or in the open list is never queued
        /// again.
        /// </summary>
        Dictionary<string, MeshPath> closedList = new Dictionary<string, MeshPath>();

        #endregion

        #region Constructor

        public MeshPathfinder(World world)
        {
            this.world = world;
            // Widens the world radius by 20%; for example, 10 becomes 10 + 10/100*20 = 12.
            this.radius = world.Radius + (world.Radius / 100 * 20); //Add 20%
        }

        #endregion

        #region Public Methods

        public Dictionary<string, MeshPath> Find(Vector3 start, Vector3 end)
        {
            // Uses an angle limit of 10.
            return Find(start, end, 10);
        }

        public Dictionary<string, MeshPath> Find(Vector3 start, Vector3 end, int maxAngle)
        {
            // A new dictionary rather than Clear, so a route returned by an earlier call is not
            // emptied.
            breadcrumbs = new Dictionary<string, MeshPath>();
            openList.Clear();
            closedList.Clear();

            // Both points snap to the nearest triangle centre; with no navigation triangles, both
            // are null and an empty route is returned.
            startNode = NearMesh(start);
            endNode = NearMesh(end);

            if (startNode != null && endNode != null)
            {
                // The first expansion queues the start node's neighbours and returns the open
                // candidate nearest the end, or null if none qualified, which also yields an empty
                // route.
                MeshPath mp = FindAlgoritms(new MeshPath(startNode), endNode, radius, maxAngle);

                if (mp != null)
                {
                    while (openList.Count > 0)
                    {
                        // Only reaching the exact end node ends the search with a full route; each
                        // candidate, the first one too, is checked before it is expanded.
                        if (mp.ID == endNode.ID)
                        {
                            breadcrumbs = GetRoute(mp);
                            break;
                        }
                        MeshPath lastExpanded = mp;
                        mp = FindAlgoritms(mp, endNode, radius, maxAngle);
                        if (mp == null)
                        {
                            // With no candidates left, the search returns the partial route to the
                            // last node expanded, which ends short of the goal.
                            breadcrumbs = GetRoute(lastExpanded);
                            break;
                        }
                    }
                }
            }

            return breadcrumbs;
        }

        #endregion

        #region Private Methods

        private MeshPath FindAlgoritms(MeshPath meshPath, MeshNode endNode, float radius, int maxAngle)
        {
            // The node being expanded moves from the open list to the closed list; the start node
            // was never queued, so it is skipped here.
            if (openList.ContainsKey(meshPath.ID))
            {
                openList.Remove(meshPath.ID);
                if (!closedList.ContainsKey(meshPath.ID))
                    closedList.Add(meshPath.ID, meshPath);
            }

            // Neighbours are recalculated on every expansion before they are read.
            meshPath.Node.CalculeNeighbors();

            for (int i = 0; i < meshPath.Node.Neighbors.Count; i++)
            {
                MeshNode neighbor = meshPath.Node.Neighbors[i];

                // A neighbour is queued only if it is unseen, passes BetweenAngles for the range
                // -maxAngle to maxAngle, and lies within the widened radius centre to centre; for
                // example, with radius 12, a neighbour 13 away is dropped.
                if (!openList.ContainsKey(neighbor.ID) && !closedList.ContainsKey(neighbor.ID) && meshPath.Node.Center.BetweenAngles(neighbor.Center, -maxAngle, maxAngle) && Vector3.Distance(meshPath.Node.Center, neighbor.Center) <= radius)
                {
                    // Parent links back to the node being expanded; GetRoute follows these links
                    // to rebuild the path.
                    openList.Add(neighbor.ID, new MeshPath(neighbor) { Parent = meshPath });
                }
            }

            // Greedy choice: the next node is the queued one nearest the goal, with no cost from
            // the start counted.
            return GetNextMesh(meshPath.Node, endNode);
        }
        
        /// <summary>
        /// Walks Parent links from the given node back to the start, adding each ID once, then
        /// reverses the order. For a chain start, B, end, the walk gives end, B, start, and the
        /// result enumerates start, B, end.
        /// </summary>
        public Dictionary<string, MeshPath> GetRoute(MeshPath nodePath)
        {
            Dictionary<string, MeshPath> list = new Dictionary<string, MeshPath>();

            MeshPath current = nodePath;
            do
            {
                if (!list.ContainsKey(current.ID))
                    list.Add(current.ID, current);
                current = current.Parent;
            } while (current != null);

            // Rebuilt in reverse so the route enumerates from start to end.
            list = list.Reverse().ToDictionary(p => p.Key, p => p.Value);

            return list;
        }
        
        private MeshPath GetNextMesh(MeshNode currentNode, MeshNode endNode)
        {
            // Ranks open candidates by straight-line distance from each centre to the goal centre;
            // the result is null when the open list is empty.
            return openList.Values.OrderBy(n => Vector3.Distance(n.Node.Center, endNode.Center)).FirstOrDefault();
        }

        private bool IsPathFree(Vector3 pos, Vector3 newpos, float radius)
        {
            // A Ray takes a position and a direction, so newpos is used here as the direction from
            // pos.
            Ray ray = new Ray(pos, newpos);
            // Only obstacles whose bounding sphere radius is at most radius are considered;
            // returns true when none of their boxes intersect the ray.
            return !world.NonNavMeshNodes.Any(n => n.Value.BoundSphere.Radius <= radius && n.Value.BoundBox.Intersects(ray) != null);
        }

        private bool CheckFreeDiretion(ref Vector3 pos, float radius, Vector3 direction)
        {
            Ray boundSphere = new Ray(pos, pos + direction * radius);
            return !world.NonNavMeshNodes.Any(n => n.Value.BoundSphere.Radius <= radius && n.Value.BoundBox.Intersects(boundSphere) != null);
        }

        public MeshNode NearMesh(Vector3 meshNode)
        {
            // Orders every navigation triangle by distance from its centre to the point; returns
            // null if there are none.
            var orderedList = world.NavMeshNodes.Values.OrderBy(n => Vector3.Distance(n.Center, meshNode));
            return orderedList.FirstOrDefault();
        }
        #endregion
        #region Debug

        public void DrawDebugNavMeshes()
        {
            for (int i = 0; i < world.NavMeshNodes.Values.Count; i++)
            {
                MeshNode n = world.NavMeshNodes.Values.ElementAt(i);
                Core.Instance.RenderManager3D.ShapeDrawer.Submit(n.Vertex0, n.Vertex1, n.Vertex2, Color.Red);
                Core.Instance.RenderManager3D.ShapeDrawer.Submit(n.Center, n.Center + n.Normal, Color.Red);
            }
        }
        public void DrawDebugNonNavMeshes()
        {
            for (int i = 0; i < world.NonNavMeshNodes.Values.Count; i++)
            {
                MeshNode n = world.NonNavMeshNodes.Values.ElementAt(i);
                Core.Instance.RenderManager3D.ShapeDrawer.Submit(n.Vertex0, n.Vertex1, n.Vertex2, Color.Azure);
                Core.Instance.RenderManager3D.ShapeDrawer.Submit(n.Center, n.Center + n.Normal, Color.Azure);
            }
        }

        public void DrawDebugNavMeshesBoundSphere()
        {
            for (int i = 0; i < world.NavMeshNodes.Values.Count; i++)
            {
                MeshNode n = world.NavMeshNodes.Values.ElementAt(i);
                Core.Instance.RenderManager3D.ShapeDrawer.Submit(n.BoundSphere, Color.White);
            }
        }

        public void DrawDebugNavMeshesBoundBox()
        {
            for (int i = 0; i < world.NavMeshNodes.Values.Count; i++)
            {
                MeshNode n = world.NavMeshNodes.Values.ElementAt(i);
                Core.Instance.RenderManager3D.ShapeDrawer.Submit(n.BoundBox, Color.Pink);
            }
        }

        public void DrawDebugBreadcrumbBounds()
        {
            for (int i = 0; i < breadcrumbs.Values.Count; i++)
            {
                MeshPath n = breadcrumbs.Values.ElementAt(i);
                Core.Instance.RenderManager3D.ShapeDrawer.Submit(n.Node.BoundSphere, Color.Blue);
            }
        }

        public void DrawDebugBreadcrumb()
        {
            for (int i = 0; i < breadcrumbs.Values.Count; i++)
            {
                MeshPath n = breadcrumbs.Values.ElementAt(i);
                if (n.Parent != null)
                {
                    // Vector3.One times (0,5,0) is (0,5,0), so each segment from a node to its
                    // parent is raised 5 units above the centres.
                    Core.Instance.RenderManager3D.ShapeDrawer.Submit(n.Node.Center + Vector3.One * new Vector3(0, 5, 0), n.Parent.Node.Center + Vector3.One * new Vector3(0, 5, 0), Color.Blue);
                }
            }

            if (startNode != null)
            {
                // The start triangle and its sphere are drawn red, and the end triangle and its
                // sphere green.
                DrawMesh(startNode, Color.Red);
                Core.Instance.RenderManager3D.ShapeDrawer.Submit(new BoundingSphere(startNode.Center, startNode.BoundSphere.Radius), Color.Red);
            }

            if (endNode != null)
            {
                DrawMesh(endNode, Color.Green);
                Core.Instance.RenderManager3D.ShapeDrawer.Submit(new BoundingSphere(endNode.Center, endNode.BoundSphere.Radius), Color.Green);
            }
        }

        private void DrawMesh(MeshNode meshNode, Color color)
        {
            Core.Instance.RenderManager3D.ShapeDrawer.Submit(meshNode.Vertex0, meshNode.Vertex1, meshNode.Vertex2, color);
        }
        #endregion
    }
}
