/*
 * Exercises the engine's pathfinders inside the shared engine fixture: the A* grid finder working
 * over a byte matrix of node types, the mapping between grid cells and world positions, the
 * navigation mesh with its step-by-step NavMeshPathFinder, and the triangle-based MeshPathfinder
 * built from a World. The grid tests write walls straight into Matriz and read back routes keyed
 * by cell. The nav mesh tests build vertex and index arrays with FloorData and MeshData. They then
 * drive the finder with Update until its status leaves Searching.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Nucleus.AI.AStar;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit gives every class in the "Engine" collection the same collection fixture and never
    /// runs those classes in parallel with each other.
    /// </summary>
    [Collection("Engine")]
    public class PathfindingTests
    {
        private readonly EngineFixture fx;

        /// <summary>
        /// xUnit passes in the collection's EngineFixture, and each test reaches the engine through
        /// it.
        /// </summary>
        public PathfindingTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Builds a fresh node for cell (x, y), placed at the world centre the grid gives that
        /// cell. Each call makes a new object, and the identity check near the end of the A* test
        /// depends on that.
        /// </summary>
        private static Node At(PathfindingGrid grid, int x, int y)
        {
            return new Node { Point = new Point(x, y), Position = grid.GetPositionFromPoint(new Point(x, y)) };
        }

        /// <summary>
        /// Checks that a route goes from one cell to the other in single moves. Each consecutive
        /// pair may differ by at most one on each axis, and their summed difference must lie
        /// between 1 and maxStep, which forbids standing still and, with maxStep 1, forbids
        /// diagonals. No cell after the first may be a wall. It takes the enumeration order of
        /// route.Keys to be the walking order.
        /// </summary>
        private static void AssertWalk(NodeCollection route, byte[,] grid, Point from, Point to, int maxStep)
        {
            var points = route.Keys.ToList();
            Assert.Equal(from, points.First());
            Assert.Equal(to, points.Last());
            for (int i = 1; i < points.Count; i++)
            {
                int dx = Math.Abs(points[i].X - points[i - 1].X), dy = Math.Abs(points[i].Y - points[i - 1].Y);
                Assert.InRange(dx + dy, 1, maxStep);
                Assert.True(dx <= 1 && dy <= 1);
                Assert.NotEqual((byte)NodeTypeEnum.Wall, grid[points[i].X, points[i].Y]);
            }
        }

        [Fact]
        public void AStarFindsRoutesAroundWallsWithFourAndEightNeighbours()
        {
            fx.WithCore(core =>
            {
                // Six cells over six units makes each cell one unit wide.
                var grid = new PathfindingGrid(new Point(6, 6), new Vector2(6, 6), 1, Vector3.Zero, Vector3.Zero, null);
                // Walls fill column x = 2 for y from 0 to 4, leaving (2, 5) as the only gap
                // between the start's side and the target's.
                for (int y = 0; y < 5; y++) grid.Matriz[2, y] = (byte)NodeTypeEnum.Wall;
                var finder = new Pathfinding { Matriz = grid.Matriz, Grid = grid };

                var start = At(grid, 0, 0);
                // The start is nudged off its cell centre to show that the route keeps the start
                // node's own position rather than snapping it to the cell.
                start.Position += new Vector3(0.1f, 0, 0.1f);
                var orthogonal = finder.PathFinder(start, At(grid, 4, 0), Pathfinding.FindType.Orthogonal);
                AssertWalk(orthogonal, grid.Matriz, new Point(0, 0), new Point(4, 0), 1);
                // Every four-neighbour route must pass through the gap. A shortest one has 15
                // cells: 7 moves to (2, 5) and 7 back up to (4, 0).
                Assert.Contains(new Point(2, 5), orthogonal.Keys);
                Assert.Equal(start.Position, orthogonal.Values.First().Position);
                Assert.Equal(grid.GetPositionFromPoint(new Point(4, 0)), orthogonal.Values.Last().Position);

                // With the trailing true, the test expects the finder to mark the route's cells as
                // Track in Matriz, which is checked below.
                var diagonal = finder.PathFinder(At(grid, 0, 0), At(grid, 4, 0), Pathfinding.FindType.Diagonal, true);
                AssertWalk(diagonal, grid.Matriz, new Point(0, 0), new Point(4, 0), 2);
                // Diagonal moves shorten the detour through the gap, so fewer cells are needed.
                Assert.True(diagonal.Count < orthogonal.Count);
                Assert.All(diagonal.Keys, p => Assert.Equal((byte)NodeTypeEnum.Track, grid.Matriz[p.X, p.Y]));

                // Closing the gap seals column 2 entirely. The Track marks from the diagonal run
                // stay in the matrix.
                grid.Matriz[2, 5] = (byte)NodeTypeEnum.Wall;
                // Without the extra options, an unreachable target yields an empty collection
                // rather than null, since Assert.Empty would throw on null.
                Assert.Empty(finder.PathFinder(At(grid, 0, 0), At(grid, 4, 0), Pathfinding.FindType.Diagonal));
                // The same search with these options and the count 3 still returns something, and
                // it begins at the start cell even though the target cannot be reached.
                var partial = finder.PathFinder(At(grid, 0, 0), At(grid, 4, 0), Pathfinding.FindType.Diagonal, false, false, false, 3, true, false, false);
                Assert.Equal(new Point(0, 0), partial.Keys.First());
                // Start and target in one cell, with the zero-length option: the target alone.
                var here = At(grid, 0, 0);
                // Assert.Single returns the one pair, and Assert.Same demands that its value be
                // the very target object passed in, not an equal copy.
                Assert.Same(here, Assert.Single(finder.PathFinder(At(grid, 0, 0), here, Pathfinding.FindType.Diagonal, false, false, false, 0, true, false, false)).Value);

                // Cumulative steps: the open list runs out on the step that reaches the limit.
                var pocket = new PathfindingGrid(new Point(3, 3), new Vector2(3, 3), 1, Vector3.Zero, Vector3.Zero, null);
                // Only (0, 0) and (1, 0) stay open, and the target (2, 2) is itself a wall.
                for (int x = 0; x < 3; x++)
                    for (int y = 0; y < 3; y++)
                        if (y > 0 || x == 2) pocket.Matriz[x, y] = (byte)NodeTypeEnum.Wall;
                var stepper = new Pathfinding { Matriz = pocket.Matriz, Grid = pocket };
                // Both runs on the same finder must come back empty.
                for (int i = 0; i < 2; i++)
                    Assert.Empty(stepper.PathFinder(At(pocket, 0, 0), At(pocket, 2, 2), Pathfinding.FindType.Orthogonal, false, false, false, 12, false, true, false));
            });
        }

        [Fact]
        public void GridCellsMapToAndFromWorldPositions()
        {
            fx.WithCore(core =>
            {
                // The grid sits at (10, 0, 0) with no rotation.
                var grid = new PathfindingGrid(new Point(6, 6), new Vector2(6, 6), 1, new Vector3(10, 0, 0), Vector3.Zero, null);
                // For cell (1, 2): x = 10 - 1 - 0.5 = 8.5 and z = 0 + 2 + 0.5 = 2.5, each centre
                // lying half a unit into its cell.
                var center = grid.GetPositionFromPoint(new Point(1, 2));
                // Cells of 6 / 6 = 1, x running negative from the grid's position.
                Assert.True(Vector3.Distance(new Vector3(8.5f, 0, 2.5f), center) < 0.001f);
                Assert.Equal(new Point(1, 2), grid.GetPointFromPosition(center, false).Point);
                // A point 0.1 off the centre on X and Z, and 5 above it, still falls in the same
                // cell, and the result reports the cell's centre, so height is ignored.
                Assert.Equal(center, grid.GetPointFromPosition(center + new Vector3(0.1f, 5, 0.1f), false).Position);
                var corner = grid.GetPositionFromPoint(new Point(5, 5));
                // The far corner cell (5, 5) maps back to itself, so the last row and column count
                // as inside the grid.
                Assert.Equal(corner, grid.GetPointFromPosition(corner, false).Position);

                // A quarter turn about Y swings the grid about its own position.
                var turned = new PathfindingGrid(new Point(6, 6), new Vector2(6, 6), 1, new Vector3(10, 0, 0), new Vector3(0, MathHelper.PiOver2, 0), null);
                // Unturned, cell (0, 0) would sit at the offset (-0.5, 0, 0.5) from the grid's
                // position. A quarter turn about Y carries that offset to (0.5, 0, 0.5), giving
                // (10.5, 0, 0.5).
                Assert.True(Vector3.Distance(new Vector3(10.5f, 0, 0.5f), turned.GetPositionFromPoint(Point.Zero)) < 0.001f);
            });
        }

        /// <summary>
        /// Returns a size by size floor from EngineFixture.Grid with one extra upright triangle at
        /// the corner (size, size), rising to a height of 5.
        /// </summary>
        private static NucleusModelData FloorData(int size)
        {
            Vector3[] positions;
            int[] indices;
            EngineFixture.Grid(size, 1, out positions, out indices);
            // A wall at the far edge gives the walkable area its height.
            positions = positions.Concat(new[] { new Vector3(size, 0, size), new Vector3(size, 5, size), new Vector3(size, 0, size - 1) }).ToArray();
            // The new triangle uses the three vertices just appended, so its indices are the last
            // three positions.
            indices = indices.Concat(new[] { positions.Length - 3, positions.Length - 2, positions.Length - 1 }).ToArray();
            return MeshData(positions, indices);
        }

        /// <summary>
        /// Wraps the positions and indices into a single mesh with one Vector3 position element and
        /// 32-bit indices, the form NavigationMesh is given here.
        /// </summary>
        private static NucleusModelData MeshData(Vector3[] positions, int[] indices)
        {
            var mesh = new NucleusModelMeshData();
            mesh.Elements.Add(new NucleusModelMeshElementData { Array = positions, Usage = VertexElementUsage.Position, Format = VertexElementFormat.Vector3 });
            mesh.Indices = new NucleusIndicesData { Indices = indices, Size = IndexElementSize.ThirtyTwoBits };
            var data = new NucleusModelData();
            data.MeshData.Add(mesh);
            return data;
        }

        [Fact]
        public void NavigationMeshPathFinderWalksTheFloorToTheTarget()
        {
            fx.WithCore(core =>
            {
                var mesh = new NavigationMesh(FloorData(10), new Vector3(0, -1, 0), 0, float.MaxValue, null, 8, true);
                // The 200 floor nodes leave the upright triangle out, and it is counted as the one
                // wall.
                Assert.Equal(200, mesh.Nodes.Count);
                Assert.Single(mesh.Walls);
                var finder = new NavMeshPathFinder(mesh, 1, 1, false, 1.5f);
                // A finder built with 0.5 as its last argument instead of 1.5 is expected to log
                // exactly one error keyed by that finder in the core's ErrorManager.
                var tooClose = new NavMeshPathFinder(mesh, 1, 1, false, 0.5f);
                Assert.Single(core.ErrorManager.Errors[tooClose]);
                // A point above the floor finds the node under it, while one at x = 30, off the
                // floor, finds none.
                Assert.NotNull(finder.GetStandingNode(new Vector3(3.2f, 1, 4.7f)));
                Assert.Null(finder.GetStandingNode(new Vector3(30, 1, 4)));

                // Find only starts the search and each Update advances it. The cap of 500 keeps a
                // stuck search from looping forever, and steps ends as the number of updates the
                // search needed.
                finder.Find(new Vector3(1.5f, 1, 1.5f), new Vector3(8.5f, 1, 8.5f));
                int steps = 0;
                for (; steps < 500 && finder.Status == PathFinderStatus.Searching; steps++) finder.Update();

                Assert.Equal(PathFinderStatus.FoundPath, finder.Status);
                var path = finder.Path.Select(p => new Vector2(p.Position.X, p.Position.Z)).ToList();
                // The path starts exactly at the requested point but need only end within 1.5 of
                // the target.
                Assert.True(Vector2.Distance(path.First(), new Vector2(1.5f, 1.5f)) < 0.01f);
                Assert.True(Vector2.Distance(path.Last(), new Vector2(8.5f, 8.5f)) < 1.5f);
                // Consecutive points must lie 0.9 to 1.5 apart, so the path moves from node to
                // node with no jumps and no repeated points.
                for (int i = 1; i < path.Count; i++) Assert.InRange(Vector2.Distance(path[i], path[i - 1]), 0.9f, 1.5f);

                // With TimeStep 100 and frames of 40 ms a step runs every third frame.
                finder.TimeStep = 100;
                // This core.Update sets a 40 ms frame, and the loop below calls only
                // finder.Update.
                core.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(40)));
                finder.Find(new Vector3(1.5f, 1, 1.5f), new Vector3(8.5f, 1, 8.5f));
                int frames = 0;
                for (; frames < 1500 && finder.Status == PathFinderStatus.Searching; frames++) finder.Update();
                Assert.Equal(PathFinderStatus.FoundPath, finder.Status);
                // 40 and 80 ms fall short of 100 while 120 reaches it, so each search step now
                // takes three Update calls and the total is three times the earlier count.
                Assert.Equal(3 * steps, frames);

                // A target far off the floor sets NoPath straight away in Find, before any Update.
                finder.Find(new Vector3(1.5f, 1, 1.5f), new Vector3(40, 1, 40));
                Assert.Equal(PathFinderStatus.NoPath, finder.Status);
                // This small floor with these arguments is expected to make the constructor throw.
                Assert.Throws<Exception>(() => new NavigationMesh(FloorData(2), Vector3.Zero, 0, 1, null, 8, false));

                // A floor away from the origin under two roofs, the higher one listed first: the
                // nearer roof, 2 above, leaves room for a character 1.5 high but not for one 3 high.
                Vector3[] floor;
                int[] floorIndices;
                EngineFixture.Grid(2, 2, out floor, out floorIndices);
                // Two roof triangles, at heights 4 and 2, overhang the floor from (-1, -1) to (10,
                // 10). Every vertex is then moved by (20, 0, 20).
                var roofed = floor.Concat(new[] { 4f, 2f }.SelectMany(y => new[] { new Vector3(-1, y, -1), new Vector3(10, y, -1), new Vector3(-1, y, 10) }))
                    .Select(p => p + new Vector3(20, 0, 20)).ToArray();
                // The roof vertices follow the floor's, so their six indices start at
                // floor.Length.
                var roofMesh = new NavigationMesh(MeshData(roofed, floorIndices.Concat(Enumerable.Range(floor.Length, 6)).ToArray()));
                // The box runs from the roofs' corner (19, 0, 19) to (30, 4, 30), its top set by
                // the higher roof at 4.
                Assert.Equal(new BoundingBox(new Vector3(19, 0, 19), new Vector3(30, 4, 30)), roofMesh.WalkableArea);
                Assert.NotNull(new NavMeshPathFinder(roofMesh, 1.5f, 1, false, 1.5f).GetStandingNode(new Vector3(21, 1, 21)));
                Assert.Null(new NavMeshPathFinder(roofMesh, 3, 1, false, 1.5f).GetStandingNode(new Vector3(21, 1, 21)));
            });
        }

        [Fact]
        public void MeshPathfinderRoutesAcrossTheWorldsWalkableTriangles()
        {
            fx.Run(() =>
            {
                var device = fx.Graphics.GraphicsDevice;
                Vector3[] positions;
                int[] indices;
                EngineFixture.Grid(10, 10, out positions, out indices);
                // A wall, and a floor triangle far away with no neighbours.
                positions = positions.Concat(new[] { new Vector3(0, 0, 0), new Vector3(0, 8, 0), new Vector3(0, 0, 8), new Vector3(500, 0, 500), new Vector3(505, 0, 500), new Vector3(500, 0, 505) }).ToArray();
                int n = positions.Length;
                indices = indices.Concat(new[] { n - 6, n - 5, n - 4, n - 3, n - 1, n - 2 }).ToArray();
                var world = new World(EngineFixture.MakeModel(device, positions, indices, Color.White), 50f, true);
                // The counts put the 200 floor triangles in the nav mesh and both extra triangles
                // outside it.
                Assert.Equal(200, world.NavMeshNodes.Count);
                Assert.Equal(2, world.NonNavMeshNodes.Count);

                var route = new MeshPathfinder(world).Find(new Vector3(3, 0, 3), new Vector3(97, 0, 97)).Values.ToList();
                Assert.True(route.Count > 2);
                // The end nodes need only lie within 7 of the requested points, since a route is
                // made of whole triangles.
                Assert.True(Vector3.Distance(route.First().Node.Center, new Vector3(3, 0, 3)) < 7);
                Assert.True(Vector3.Distance(route.Last().Node.Center, new Vector3(97, 0, 97)) < 7);
                // Each triangle in the route must list the next one among its Neighbors, so the
                // route never jumps across a gap.
                for (int i = 1; i < route.Count; i++) Assert.Contains(route[i].Node, route[i - 1].Node.Neighbors);

                // The end triangle shares the start's cell: the route is those two.
                var beside = new MeshPathfinder(world).Find(new Vector3(3, 0, 3), new Vector3(7, 0, 7)).Values.ToList();
                Assert.Equal(2, beside.Count);
                // (20, 0, 20) / 3, about (6.67, 0, 6.67), is the centre of a triangle whose three
                // corners add up to (20, 0, 20).
                Assert.True(Vector3.Distance(beside.Last().Node.Center, new Vector3(20, 0, 20) / 3) < 0.01f);

                // The first 121 positions and 600 indices keep only the floor's 200 triangles,
                // dropping the wall and the far triangle appended after them. With 3 and false,
                // the world is expected to split the floor into more than 200 mesh nodes, each
                // with a bounding sphere of radius 3 or less.
                var fine = new World(EngineFixture.MakeModel(device, positions.Take(121).ToArray(), indices.Take(600).ToArray(), Color.White), 3f, false);
                Assert.True(fine.MeshNodes.Count > 200);
                Assert.All(fine.MeshNodes, m => Assert.True(m.BoundSphere.Radius <= 3f));
            });
        }
    }
}
