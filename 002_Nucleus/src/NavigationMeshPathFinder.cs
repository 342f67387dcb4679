/*
 * Searches a navigation mesh for a walkable path between two points, using a best-first search
 * that moves in fixed steps on a grid. Find places the start and goal on mesh triangles by casting
 * rays along gravity, stores the start cell in the closed list, and runs one Search step. Update
 * then runs further steps, every frame or after each TimeStep interval, while Status is Searching.
 * Each step probes eight horizontal neighbours one StepSize away and keeps those that have a
 * triangle close enough below and no physics hit in the way. It then moves to the open cell with
 * the lowest F, and getting within MinDistanceToFind of the goal fills Path from start to that
 * cell.
 */
namespace Nucleus
{
    using Microsoft.Xna.Framework;
    using Nucleus.Physics3D;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One grid cell visited by the search: RelativePos is its key in the open and closed
    /// dictionaries, and Parent links back toward the start cell.
    /// </summary>
    public class NavMeshPathInfo
    {
        /// <summary>
        /// Offset from the start cell in whole steps; the start cell itself is stored under new
        /// int3().
        /// </summary>
        public int3 RelativePos;

        public Vector3 Position;

        public NavigationMeshNode Node;
        public NavMeshPathInfo Parent;
        /// <summary>
        /// Straight-line distance to the start plus straight-line distance to the goal; the open
        /// cell with the lowest value is expanded next.
        /// </summary>
        public float F;

        public override string ToString()
        {
            return RelativePos.ToString();
        }
    }

    public class NavMeshPathFinder : INDisposable
    {
        #region INDisposable
        public bool IsDisposed { get; protected set; }

        public void Dispose()
        {
        }
        #endregion

        /// <summary>
        /// Milliseconds gathered since the last batch of search steps; only used when timeStep is
        /// not zero.
        /// </summary>
        protected int timer;
        protected int timeStep;
        protected int updateSteps = 1;
        protected bool usePhysics3D;

        /// <summary>
        /// The search ends once the chosen cell is closer than this to the goal.
        /// </summary>
        protected float minDistanceToFind = 5;

        protected PathFinderStatus status = PathFinderStatus.Stopped;
        protected NavigationMesh mesh;

        /// <summary>
        /// Character height; it sets how far above the floor probes start, and 1.5 times it is the
        /// deepest floor a neighbour may have below its probe point.
        /// </summary>
        protected float height;
        protected float stepSize, stepSizeOver2;

        protected Vector3 start;
        protected NavigationMeshNode startNode;

        protected Vector3 end;
        protected NavigationMeshNode endNode;

        protected Vector3 currentPosition;
        protected NavMeshPathInfo currentInfo;

        protected float startHeight;
        protected float startY;

        /// <summary>
        /// Eight neighbour directions in the XZ plane; the diagonals are not normalised, so a
        /// diagonal step moves stepSize in both X and Z, about 1.41 stepSize in all. Y is always
        /// zero here, so RelativePos.Y changes only through the height adjustment in Search.
        /// </summary>
        private Vector3[] Directions = new Vector3[]
        {
            new Vector3(0, 0, -1),
            new Vector3(1, 0, -1),
            new Vector3(-1, 0, -1),

            new Vector3(0, 0, 1),
            new Vector3(1, 0, 1),
            new Vector3(-1, 0, 1),

            new Vector3(-1, 0, 0),
            new Vector3(1, 0, 0),
        };

        /// <summary>
        /// Result of a successful search, ordered from the start cell to the reached cell.
        /// </summary>
        public List<NavMeshPathInfo> Path = new List<NavMeshPathInfo>();
        /// <summary>
        /// openList holds cells waiting to be expanded. closedList holds every cell ever accepted,
        /// including the open ones, so a cell key is never added twice.
        /// </summary>
        protected Dictionary<int3, NavMeshPathInfo> openList = new Dictionary<int3, NavMeshPathInfo>();
        protected Dictionary<int3, NavMeshPathInfo> closedList = new Dictionary<int3, NavMeshPathInfo>();

        /// <summary>
        /// MinDistanceToFind is assigned after stepSize, so its setter checks the value against the
        /// real step size.
        /// </summary>
        public NavMeshPathFinder(NavigationMesh mesh, float charHeight, float stepSize, bool usePhysics3D, float minDistanceToFind)
        {
            this.usePhysics3D = usePhysics3D;
            this.mesh = mesh;
            this.stepSize = stepSize;
            stepSizeOver2 = stepSize / 2;
            height = charHeight;
            MinDistanceToFind = minDistanceToFind;
        }

        public void Find(Vector3 startPoint, Vector3 endPoint)
        {
            // A call made during a running search is ignored; the current search is not restarted.
            if (status == PathFinderStatus.Searching)
            {
                return;
            }

            // find node standing on
            startNode= GetStandingNode(startPoint, out startHeight);

            // find target node standing
            endNode = GetStandingNode(endPoint);

            // If either point has no node below it, the status becomes NoPath and the previous
            // Path and lists stay as they were.
            if (startNode == null || endNode == null)
            {
                status = PathFinderStatus.NoPath;
                return;
            }

            Path.Clear();
            Path.Capacity = 0;

            openList.Clear();
            closedList.Clear();

            // The start position recorded for the heuristic is moved along gravity by startHeight
            // minus half a step minus 1. With startHeight 3 and stepSize 2, that is 1 unit.
            var toSubstract = startHeight - stepSizeOver2;

            currentInfo = new NavMeshPathInfo();
            currentPosition = startPoint + mesh.NormGravity * (toSubstract - 1f);
            currentInfo.Position = currentPosition;

            start = currentPosition;
            end = endPoint;

            // The probe origin is the surface hit below the start, moved back against gravity by
            // the character height. startY keeps its Y value so later cells can count how many
            // steps they have dropped.
            currentPosition = startPoint + mesh.NormGravity * startHeight - mesh.NormGravity * (height);
            startY = currentPosition.Y;

            currentInfo.Node = startNode;

            // The start cell goes only into the closed list, because it is already the current
            // cell and must not be picked from the open list.
            closedList.Add(new int3(), currentInfo);

            status = PathFinderStatus.Searching;

            Search();
        }

        /// <summary>
        /// With TimeStep zero, runs UpdateSteps search steps every frame; otherwise runs them once
        /// more than TimeStep milliseconds have gathered.
        /// </summary>
        public void Update()
        {
            if (status == PathFinderStatus.Searching)
            {
                if (timeStep == 0)
                {
                    for (int i = 0; i < updateSteps; i++)
                    {
                        Search();
                    }
                    return;
                }
                else
                {
                    // Only the Milliseconds component of the frame time is added, and the timer
                    // resets to zero after a batch. With timeStep 50 and 16 ms frames, a batch
                    // runs on the fourth frame, at 64 ms.
                    timer += Core.Instance.GameTime.ElapsedGameTime.Milliseconds;
                    if (timer > timeStep)
                    {
                        for (int i = 0; i < updateSteps; i++)
                        {
                            Search();
                        }
                        timer = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Expands the current cell once and then advances to the best open cell, or ends the
        /// search.
        /// </summary>
        protected virtual void Search()
        {
            // get neigbhouring nodes
            for (int i = 0; i < Directions.Length; ++i)
            {
                // candidate position
                var direction = Directions[i];
                // Each probe starts at the current cell's position and moves one step in the
                // current direction.
                var currentCandidate = currentPosition + direction * stepSize;

                // candidate node
                float dist;
                // dist is the ray parameter to the nearest triangle below the probe. With height
                // 2, floors more than 3 below the probe are rejected.
                var candidate = GetStandingNode(currentCandidate, out dist);
                if (candidate == null || dist > height + height / 2)
                    // dismiss
                    continue;

                // relative position
                var relativePos = new int3(currentInfo.RelativePos.X + (int)direction.X, currentInfo.RelativePos.Y + (int)direction.Y, currentInfo.RelativePos.Z + (int)direction.Z);

                // real height
                var realHeight = dist - stepSizeOver2;

                // determines how many steps have been passed on the Y-Axis
                // actually a hardcode adaption to height which should be determined by physics
                var yDiff = startY - currentCandidate.Y;
                // When the probe is more than one character height below startY, the Y key is
                // replaced by the number of whole steps dropped. Example: startY 10, probe Y 6.5,
                // height 2 and stepSize 1 give yDiff 3.5 and Y = 3, so cells at different depths
                // get different keys.
                if (yDiff > height)
                {
                    int steps = (int)(yDiff / stepSize);
                    relativePos.Y = steps;
                }

                // add node, as long as its not closed
                if (!closedList.ContainsKey(relativePos) && !openList.ContainsKey(relativePos))
                {
                    Intersection inter;
                    // Casts from the current cell along the direction; a blocked neighbour is not
                    // closed, so a probe from another cell can still reach it.
                    bool hitWall = GetWall(currentPosition, direction, out inter);
                    if (!hitWall)
                    {
                        // Moves the candidate along gravity by the floor distance minus half a
                        // step, so it ends up half a step short of the surface hit.
                        currentCandidate = currentCandidate + mesh.NormGravity * realHeight;

                        NavMeshPathInfo candidateInfo = new NavMeshPathInfo();
                        candidateInfo.Node = candidate;
                        candidateInfo.Position = currentCandidate;
                        candidateInfo.RelativePos = relativePos;

                        // f = g + h
                        var gHeuristic = Vector3.Distance(currentCandidate, start);
                        // The cost uses straight-line distance from the start rather than
                        // accumulated path length; a cell 3 from the start and 4 from the goal
                        // gets F 7.
                        var hHeuristic = Vector3.Distance(currentCandidate, end);
                        var f = gHeuristic + hHeuristic;

                        candidateInfo.F = f;
                        candidateInfo.Parent = currentInfo;

                        // Adding the cell to closedList marks its key as seen for the rest of the
                        // search, even after it leaves openList.
                        closedList.Add(relativePos, candidateInfo);
                        openList.Add(relativePos, candidateInfo);
                    }
                }
            }

            // Pick the best candidate of the open list
            float max = float.MaxValue;
            // A linear scan of the open list with a strict less-than test, so ties keep the first
            // cell in enumeration order.
            var next = new NavMeshPathInfo();
            bool found = false;
            foreach (var kvPair in openList.Values)
            {
                if (kvPair.F < max)
                {
                    max = kvPair.F;
                    found = true;
                    next = kvPair;
                }
            }

            if (found)
            {
                openList.Remove(next.RelativePos);
                currentPosition = next.Position;
                currentInfo = next;

                var dist = Vector3.Distance(currentPosition, end);
                // Only the cell just picked is tested against the goal distance, so an open cell
                // near the goal ends the search only once it is selected.
                if (dist < minDistanceToFind)
                {
                    status = PathFinderStatus.FoundPath;
                    // Builds Path from the reached cell's ancestors. For a chain S, A, B with B
                    // reached, the recursion adds A and S, reverses them to S, A, and then B is
                    // appended.
                    MakeWayRecursive(currentInfo);
                    // The reached cell itself ends the path.
                    Path.Add(currentInfo);
                }
            }
            else
            {
                // An empty open list means every reachable cell has been expanded without getting
                // near the goal.
                status = PathFinderStatus.NoPath;
            }
        }

        /// <summary>
        /// Adds parents from the nearest one back to the start cell and reverses the list once the
        /// start is reached; recursion depth equals the path length.
        /// </summary>
        protected virtual void MakeWayRecursive(NavMeshPathInfo info)
        {
            if (info.Parent != null)
            {
                Path.Add(info.Parent);
                MakeWayRecursive(info.Parent);
            }
            else
            {
                Path.Reverse();
            }
        }

        /// <summary>
        /// Submits spheres and lines to the shared ShapeDrawer queue, so they appear at its next
        /// DrawEverything call.
        /// </summary>
        public virtual void DrawDebug()
        {
            var drawer = Core.Instance.RenderManager3D.ShapeDrawer;
            var historyDist = stepSize / 2;

            drawer.Submit(new BoundingSphere(currentPosition, historyDist), Color.LightCoral);

            drawer.Submit(new BoundingSphere(start, historyDist), Color.Red);
            drawer.Submit(new BoundingSphere(end, historyDist), Color.Green);

            drawer.Submit(currentPosition, currentPosition + (mesh.NormGravity * height), Color.LightGreen);
            drawer.Submit(new BoundingSphere(currentPosition + (mesh.NormGravity * height), historyDist / 2), Color.LightGreen);

            mesh.DrawDebugNode(startNode);
            mesh.DrawDebugNode(endNode);

            if (status == PathFinderStatus.Searching)
            {
                // Open cells shade from black to yellow, and closed cells from black to salmon,
                // following their enumeration order.
                var minPerAmount = 1f / openList.Count;
                int j = 0;
                foreach (var kvPair in openList.Values)
                {
                    var s = new BoundingSphere(kvPair.Position, historyDist);
                    drawer.Submit(s, Color.Lerp(Color.Black, Color.Yellow, j * minPerAmount));
                    j++;
                }

                minPerAmount = 1f / closedList.Count;
                j = 0;
                foreach (var kvPair in closedList.Values)
                {
                    var s = new BoundingSphere(kvPair.Position, historyDist);
                    drawer.Submit(s, Color.Lerp(Color.Black, Color.Salmon, j * minPerAmount));
                    j++;
                }
            }
            else
            {
                float minPerAmount = 1f / Path.Count;

                // The loop walks the path two elements at a time and also draws the link from i+1
                // to i+2, so a line joins each consecutive pair.
                for (int i = 0; i < Path.Count - 1; i+=2)
                {
                    var elem = Path[i];
                    var elem2 = Path[i + 1];

                    BoundingSphere s = new BoundingSphere(elem.Position, historyDist);
                    drawer.Submit(s, Color.Lerp(Color.Black, Color.Salmon, i * minPerAmount));
                    s = new BoundingSphere(elem2.Position, historyDist);
                    drawer.Submit(s, Color.Lerp(Color.Black, Color.Salmon, (i + 1) * minPerAmount));

                    drawer.Submit(elem.Position, elem2.Position, Color.LightGreen);

                    if (i < Path.Count - 2)
                    {
                        var elem3 = Path[i + 2];
                        drawer.Submit(elem2.Position, elem3.Position, Color.LightGreen);
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether the physics ray test hits anything within twice the step size along the
        /// given direction from the position.
        /// </summary>
        public bool GetWall(Vector3 position, Vector3 direction, out Intersection inter)
        {
            var physicsManager = Core.Instance.PhysicsManager3D;
            var ray = new Ray(position, direction);

            if (physicsManager.RayTest(ray, stepSize * 2, out inter))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Convenience overload for callers that only need the node and not the distance.
        /// </summary>
        public NavigationMeshNode GetStandingNode(Vector3 position)
        {
            float dist;
            return GetStandingNode(position, out dist);
        }

        /// <summary>
        /// Returns the node you are standing on, or null if there is no node.
        /// </summary>
        /// <param name="position">The position you are searching for standing at.</param>
        /// <returns>Returns the node you are standing on, or null if there is no node.</returns>
        public NavigationMeshNode GetStandingNode(Vector3 position, out float dist)
        {
            dist = float.MaxValue;
            // Points outside the mesh's walkable area return null with dist left at
            // float.MaxValue.
            if (mesh.WalkableArea.Contains(position) != ContainmentType.Contains)
            {
                return null;
            }

            NavigationMeshNode final = null;
            // The ray runs from the position along gravity, so only triangles on that side of the
            // point can be found.
            var ray = new Ray(position, mesh.NormGravity);

            var minTriangle = float.MaxValue;
            for (int i = 0; i < mesh.RoofNodes.Count; i++)
            {
                var node = mesh.RoofNodes[i];

                // Roof nodes whose RoofHeight is below the character height are skipped.
                if (node.RoofHeight < height)
                {
                    continue;
                }

                var vertex1 = node.Vertex1;
                var vertex2 = node.Vertex2;
                var vertex3 = node.Vertex3;

                // The box test is a cheap filter applied before the exact triangle test.
                if (ray.Intersects(node.Box) != null)
                {
                    float mu;
                    if (IntersectionUtil.RayTriangleIntersect(ray, vertex1, vertex2, vertex3, out mu))
                    {
                        // The smallest ray parameter wins across both node lists, so the surface
                        // nearest to the position is returned.
                        if (mu < minTriangle)
                        {
                            final = node;
                            minTriangle = mu;
                        }
                    }
                }
            }

            // Ground nodes are tested without the RoofHeight filter, and keep the closest-hit
            // result from the roof pass.
            for (int i = 0; i < mesh.Nodes.Count; i++)
            {
                var node = mesh.Nodes[i];
                var vertex1 = node.Vertex1;
                var vertex2 = node.Vertex2;
                var vertex3 = node.Vertex3;

                if (ray.Intersects(node.Box) != null)
                {
                    float mu;
                    if (IntersectionUtil.RayTriangleIntersect(ray, vertex1, vertex2, vertex3, out mu))
                    {
                        if (mu < minTriangle)
                        {
                            final = node;
                            minTriangle = mu;
                        }
                    }
                }
            }

            // If nothing was hit, dist stays at float.MaxValue and null is returned.
            dist = minTriangle;
            return final;
        }

        /// <summary>
        /// Picks the node whose Center is nearest, checking ground nodes first; a roof node
        /// replaces the result only if it is strictly closer.
        /// </summary>
        public NavigationMeshNode ClosestNode(Vector3 position)
        {
            NavigationMeshNode final = null;
            var minDist = float.MaxValue;

            for (int i = 0; i < mesh.Nodes.Count; i++)
            {
                var node = mesh.Nodes[i];
                var d = Vector3.Distance(node.Center, position);

                if (d < minDist)
                {
                    final = node;
                    minDist = d;
                }
            }

            for (int i = 0; i < mesh.RoofNodes.Count; i++)
            {
                var node = mesh.RoofNodes[i];
                var d = Vector3.Distance(node.Center, position);
                if (d < minDist)
                {
                    final = node;
                    minDist = d;
                }
            }
            return final;
        }

        #region Properties

        public PathFinderStatus Status
        {
            get { return status; }
        }

        public int Timer
        {
            get { return timer; }
            set { timer = value; }
        }

        /// <summary>
        /// If you set 0 the search runs every frame.
        /// </summary>
        public int TimeStep
        {
            get { return timeStep; }
            set { timeStep = value; }
        }

        public int UpdateSteps
        {
            get { return updateSteps; }
            set { updateSteps = value; }
        }

        public bool UsePhysics3D
        {
            get { return usePhysics3D; }
            set { usePhysics3D = value; }
        }

        public float MinDistanceToFind
        {
            get { return minDistanceToFind; }
            // A value smaller than the step size is still stored; the error manager only receives
            // an error report.
            set
            {
                minDistanceToFind = value;
                if (value < stepSize)
                {
                    Core.Instance.ErrorManager.RegisterError(this, "Min Distance to Find CANNOT be less than the step size, or else shit may happen");
                }
            }
        }

        public float StepSize
        {
            get { return stepSize; }
            // Keeps stepSizeOver2 in step with stepSize; changing it here does not recheck
            // MinDistanceToFind.
            set
            {
                stepSize = value;
                stepSizeOver2 = value / 2;
            }
        }
        #endregion
    }
}
