/*
 * Runs a grid A* search over the byte matrix Matriz, where Wall cells are impassable, and returns
 * the route as a NodeCollection keyed by grid Point. PathFinder seeds the search through
 * StartProcess, then repeatedly calls NodeAlgorithms. NodeAlgorithms closes the current node,
 * opens its 4 or 8 in-bounds, non-wall neighbours scored by ManhattanSum, and picks the open node
 * with the lowest F through GetNextNode. When the target is reached or the step budget runs out,
 * GetRoute follows Parent links back and AddWorldPositions gives each route node a world position
 * from Grid; marks may then be written into Matriz. OpenList, ClosedList, CurrentNode and
 * trackCount are instance state, which lets the cumulative mode spread one search over many calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace Nucleus.AI.AStar
{
    [DataContract]
    public class Pathfinding : BaseControl
    {
        public enum FindType
        {
            /// <summary>
            /// The value is the number of rows of the directions table that NodeAlgorithms tries: 4
            /// takes only the orthogonal rows, and 8 adds the diagonals.
            /// </summary>
            Orthogonal = 4,
            Diagonal = 8
        }

        /// <summary>
        /// Grid of cell types indexed [X, Y]. A neighbour is opened only if its cell is in bounds
        /// and not Wall. PathFinder also writes Track and TrackCheckin values into it when asked.
        /// </summary>
        public byte[,] Matriz;
        public NodeCollection OpenList { get; set; }
        public NodeCollection ClosedList { get; set; }
        public PathfindingGrid Grid;
        public Node CurrentNode { get; set; }
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        /// <summary>
        /// Null while Grid is unset. AddWorldPositions indexes it, so Grid must be set before any
        /// search returns a non-empty route.
        /// </summary>
        public Vector3[,] PositionsByPoint
        {
            get
            {
                if (Grid != null)
                    return Grid.PositionsByPoint;
                return null;
            }
        }

        public Pathfinding()
        {
            OpenList = new NodeCollection();
            ClosedList = new NodeCollection();
            StartPoint = new Point(-1, -1);
            EndPoint = new Point(-1, -1);
        }

        public NodeCollection PathFinder(Node start, Node target, FindType type)
        {
            // The shorter overloads fill in defaults: no marking, trackMax 0 (no step limit), a
            // fresh search on each call, and no handling of zero-length routes.
            return PathFinder(start, target, type, false, false, false);
        }

        public NodeCollection PathFinder(Node start, Node target, FindType type, bool track)
        {
            return PathFinder(start, target, type, track, false, false);
        }

        public NodeCollection PathFinder(Node start, Node target, FindType type, bool track, bool trackAccumulative)
        {
            return PathFinder(start, target, type, track, trackAccumulative, false);
        }

        public NodeCollection PathFinder(Node start, Node target, FindType type, bool track, bool trackAccumulative, bool trackChecking)
        {
            return PathFinder(start, target, type, track, trackAccumulative, trackChecking, 0, false, false, false);
        }

        public NodeCollection PathFinder(Node start, Node target, FindType type, bool track, bool trackAccumulative, bool trackChecking, int trackMax)
        {
            return PathFinder(start, target, type, track, trackAccumulative, trackChecking, trackMax, false, false, false);
        }

        /// <summary>
        /// Walks Parent links from node back to a node without a parent, then copies the pairs in
        /// reverse, so the result runs from the search's start towards node.
        /// </summary>
        public NodeCollection GetRoute(Node node)
        {
            var route = new NodeCollection();

            Node n = node;

            do
            {
                route.Add(n.Point, n);
                n = n.Parent;
            } while (n != null);

            var reversed = new NodeCollection();
            foreach (var pair in route.Reverse())
                reversed.Add(pair.Key, pair.Value);
            return reversed;
        }

        /// <summary>
        /// Counts work done in a search: one per neighbour direction tried in NodeAlgorithms, plus
        /// one per loop pass in PathFinder. It is compared against trackMax and reset when a search
        /// starts or when a cumulative limit is hit.
        /// </summary>
        int trackCount = 0;

        public NodeCollection PathFinder(Node start, Node target, FindType type, bool track, bool trackAccumulative, 
            bool trackCheckin, int trackMax, bool addStartPointCaseZero, bool UseCumulativeAlgorithms, bool useTrackNotUsed)
        {
            // Positions are captured before the search because AddWorldPositions overwrites node
            // positions and puts the caller's start position back on the first route node.
            var st = start.Position;
            var ed = target.Position;
            var route = new NodeCollection();

            // A new search starts unless cumulative mode is on and a previous call left open nodes
            // to continue from.
            if (OpenList == null || OpenList.Count == 0 || !UseCumulativeAlgorithms)
                StartProcess(start, target, type, useTrackNotUsed);

            
            if (!UseCumulativeAlgorithms)
            {
                // Full search in one call. The loop ends on reaching the target, on running out of
                // open nodes (the route stays empty), or when trackMax > 0 and trackCount reaches
                // it, which returns the partial route to the current node.
                while (OpenList.Count > 0)
                {
                    CurrentNode = NodeAlgorithms(CurrentNode, target, type, useTrackNotUsed);
                    if (CurrentNode == null)
                        break;

                    if (CurrentNode.Point.X == target.Point.X && CurrentNode.Point.Y == target.Point.Y)
                    {
                        route = GetRoute(CurrentNode);
                        break;
                    }

                    trackCount++;
                    if (trackMax > 0 && trackCount >= trackMax)
                    {
                        route = GetRoute(CurrentNode);
                        break;
                    }
                }
            }
            else
            if(CurrentNode != null && OpenList.Count > 0)
            {
                CurrentNode = NodeAlgorithms(CurrentNode, target, type, useTrackNotUsed);
                if(CurrentNode != null && CurrentNode.Point.X == target.Point.X && CurrentNode.Point.Y == target.Point.Y)
                {
                    route = GetRoute(CurrentNode);
                    OpenList.Clear();
                    ClosedList.Clear();
                }

                if(CurrentNode != null && trackMax > 0 && trackCount >= trackMax)
                {
                    route = GetRoute(CurrentNode);
                    OpenList.Clear();
                    ClosedList.Clear();
                    trackCount = 0;
                }
            }

            AddWorldPositions(start, target, addStartPointCaseZero, ref st, ref ed, route);
            // Closed cells are marked first, so when both flags are set, route cells end up as
            // Track.
            if(trackCheckin)
            {
                for(int k = 0; k < ClosedList.Count; k++)
                {
                    var checkingKey = ClosedList.Keys.ElementAt(k);
                    Matriz[checkingKey.X, checkingKey.Y] = Convert.ToByte(NodeTypeEnum.TrackCheckin);
                }    
            }

            if (track)
            {
                for (int k = 0; k < route.Count; k++)
                {
                    var key = route.Keys.ElementAt(k);
                    Matriz[key.X, key.Y] = Convert.ToByte(NodeTypeEnum.Track);
                }
            }

            return route.Clone();
        }

        private void StartProcess(Node start, Node target, FindType type, bool useTrackNotUsed)
        {
            OpenList = new NodeCollection();
            ClosedList = new NodeCollection();

            // ManhattanSum gives H and a G of 10 (plus the parent's G, if any). G is then reset to
            // 0 because the start costs nothing.
            CurrentNode = ManhattanSum(start, target);
            CurrentNode.G = 0;
            CurrentNode.F = CurrentNode.H;

            trackCount = 0;

            // Closes the start and opens its neighbours. The return value is dropped, so
            // CurrentNode stays on the start. The first NodeAlgorithms call in PathFinder then
            // only picks the best open node, since the start is already closed and its neighbours
            // are already open.
            NodeAlgorithms(CurrentNode, target, type, useTrackNotUsed);
        }

        private void AddWorldPositions(Node start, Node target, bool addStartEndCaseZeroLenght, ref Vector3 startpos, ref Vector3 endpos, NodeCollection route)
        {
            for (int i = 0; i < route.Values.Count; i++)
            {
                var node = route.Values.ElementAt(i);
                // Indices are clamped to the position table's upper bounds, so a point past the
                // table, e.g. X 12 with an upper bound of 9, takes the position at index 9.
                node.Position = PositionsByPoint[Math.Min(node.Point.X,PositionsByPoint.GetUpperBound(0)), Math.Min(node.Point.Y,PositionsByPoint.GetUpperBound(1))];
                node.Position = Grid.UpdateHeightPosition(node.Position);
            }
            // With two or more nodes, only the first node takes the caller's start position.
            // Otherwise, if asked, start and target are written into the route with their saved
            // positions.
            if (route.Count > 1)
                route.ElementAt(0).Value.Position = startpos;
            else
            if (addStartEndCaseZeroLenght)
            {
                start.Position = startpos;
                target.Position = endpos;
                // Start and target in one cell share a key: the target takes the start's place.
                route[start.Point] = start;
                route[target.Point] = target;
            }
        }

        /// <summary>
        /// Drops the node nearest to position and every node before it. For example, distances 5,
        /// 2, 7 give index 1, so the first two nodes go and only the third remains. Removal runs
        /// from the highest index down so lower indices stay valid; on a tie, OrderBy keeps the
        /// earliest index.
        /// </summary>
        public void RemoveRetardsPaths(ref NodeCollection collection, Vector3 position)
        {
            lock (this)
            {
                if (collection.Count > 0)
                {
                    int i = 0;
                    var dic = new Dictionary<int, float>();
                    for (int j = 0; j < collection.Values.Count; j++)
                    {
                        Node node = collection.Values.ElementAt(j);
                        dic.Add(i++, Vector3.Distance(node.Position, position));
                    }

                    int min = dic.OrderBy(d => d.Value).FirstOrDefault().Key;
                    for (int j = min; j >= 0; j--)
                        collection.Remove(collection.ElementAt(j).Key);
                }
            }
        }

        private Node GetNextNode()
        {
            try
            {
                // Lowest F wins. OrderBy is stable, so among equal F values the node earliest in
                // the collection's order is chosen. Returns null when nothing is open.
                var list = OpenList.Values.OrderBy(n => n.F);
                return list.Count() > 0 ? list.First() : null;
            }
            catch
            {
                return new Node();
            }
        }

        /// <summary>
        /// Nodes are matched by grid Point, not by reference, so a fresh neighbour object for a
        /// cell already seen counts as seen.
        /// </summary>
        private bool CheckClosedNodeExistis(Node node)
        {
            try
            {
                return ClosedList.ContainsKey(node.Point);
            }
            catch { return false; }
        }

        private bool CheckOpenNodeExistis(Node node)
        {
            try
            {
                return OpenList.ContainsKey(node.Point);
            }
            catch { return false; }
        }

        private Node ManhattanSum(Node node, Node target)
        {
            // Each cell step costs 10 in both H and G, diagonal steps included. Example: node
            // (2,3), target (5,1), parent G 20 gives H = 30 + 20 = 50, G = 30, F = 80.
            node.H = Math.Abs(node.Point.X - target.Point.X) * 10 + Math.Abs(node.Point.Y - target.Point.Y) * 10;
            node.G = (node.Parent != null ? node.Parent.G : 0) + 10;
            node.F = node.G + node.H;
            return node;
        }

        /// <summary>
        /// The first four rows are the orthogonal offsets and the last four the diagonal ones, so
        /// FindType's value of 4 or 8 takes a prefix of the table.
        /// </summary>
        readonly sbyte[,] directions = new sbyte[,]
            {
                { 0, -1 }, { 1, 0 }, { 0, 1 },  {-1, 0 }, /* Horozontal e vertical */
                { 1, -1 }, { 1, 1 }, { -1, 1 }, {-1, -1 }  /* Adições Diagonais */
            };

        private Node NodeAlgorithms(Node node, Node target, FindType type, bool useTrackNotUsed)
        {
            // The node moves from the open list to the closed list once. Nodes already closed,
            // such as the start on its second visit, are left alone.
            if (!CheckClosedNodeExistis(node))
            {
                OpenList.Remove(node.Point);
                ClosedList.Add(node.Point, node);
            }

            for (int i = 0; i < Convert.ToInt16(type); i++)
            {
                trackCount++;

                var direction_x = directions[i, 0];
                var direction_y = directions[i, 1];

                var neighbor = new Node { Point = new Point(node.Point.X + direction_x, node.Point.Y + direction_y), Parent = node };

                if (neighbor.Point.X >= 0 && neighbor.Point.Y >= 0 &&
                    neighbor.Point.X <= Matriz.GetUpperBound(0) && neighbor.Point.Y <= Matriz.GetUpperBound(1) &&
                    Matriz[neighbor.Point.X, neighbor.Point.Y] != Convert.ToByte(NodeTypeEnum.Wall))
                {
                    // A cell is scored only when it is first found. An already open node is never
                    // rescored, so it keeps the parent that found it first.
                    if (!CheckOpenNodeExistis(neighbor) && !CheckClosedNodeExistis(neighbor))
                    {
                        var scoredNeighbor = ManhattanSum(neighbor, target);
                        OpenList.Add(scoredNeighbor.Point, scoredNeighbor);
                    }
                }
            }

            return GetNextNode();
        }
    }
}
