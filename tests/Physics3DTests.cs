/*
 * Tests the 3D physics layer in two parts. First, an octree built from a flat grid of triangles is
 * queried with rays, boxes, spheres and view frustums. Second, the physics manager steps spheres
 * against octree ground, solid and trigger boxes, other spheres and box walls. Floor builds the
 * shared ground, Run steps a core through fixed 1/30 second updates, and each scenario then checks
 * positions, velocities and reported collisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Physics3D;
using Nucleus.Physics3D.Internal;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class Physics3DTests
    {
        private readonly EngineFixture fx;

        public Physics3DTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// A 20 x 20 floor of unit cells on y = 0, split into small nodes.
        /// </summary>
        private static OCTree Floor()
        {
            return Floor(new OCTreeBuilder(40, 4));
        }

        private static OCTree Floor(OCTreeBuilder builder)
        {
            Vector3[] positions;
            int[] indices;
            EngineFixture.Grid(20, 1, out positions, out indices);
            return builder.Build(positions, indices);
        }

        private static int LeafTriangles(List<OCTreeNode> nodes)
        {
            // Only childless nodes count, and a null index array counts as no triangles; a
            // triangle held by two leaves is counted twice.
            return nodes.Where(n => n.Children.Count == 0).Sum(n => n.Indices == null ? 0 : n.Indices.Length / 3);
        }

        [Fact]
        public void OCTreeBuiltFromVerticesAnswersPolygonNodeAndRayQueries()
        {
            var tree = Floor();
            var nodes = tree.GetRecursiveNodes();
            // More than 8 nodes means the root was split at least once.
            Assert.True(nodes.Count > 8);
            // 20 by 20 cells of two triangles make 800, so the leaves together must hold every one
            // of them.
            Assert.True(LeafTriangles(nodes) >= 800);
            // A depth cap of 2 makes the nodes there leaves that keep their triangles.
            var capped = Floor(new OCTreeBuilder(40, 15, 2, true, 0.00015f, 0.05f)).GetRecursiveNodes();
            Assert.Equal(2, capped.Max(n => n.Depth));
            Assert.True(LeafTriangles(capped) >= 800);
            // Every vertex a node keeps lies inside that node's bounds.
            Assert.All(nodes.Where(n => n.Indices != null), n => Assert.All(n.Vertices, v => Assert.Equal(ContainmentType.Contains, n.Bounds.Contains(v))));

            var down = new Ray(new Vector3(3.5f, 5, 4.25f), Vector3.Down);
            OCTreeIntersection hit;
            Assert.True(tree.GetIntersectingPolygon(ref down, out hit));
            // The ray from height 5 hits the y = 0 floor straight below its start, on the
            // upward-facing side.
            Assert.Equal(new Vector3(3.5f, 0, 4.25f), hit.IntersectionPoint);
            Assert.Equal(Vector3.Up, hit.IntersectionNormal);
            // A world matrix raising the floor by 2 moves the hit to y = 2.
            Assert.True(tree.GetIntersectingPolygon(down, Matrix.CreateTranslation(0, 2, 0), out hit));
            Assert.Equal(2, hit.IntersectionPoint.Y, 4);
            var outside = new Ray(new Vector3(30, 5, 30), Vector3.Down);
            // x and z of 30 lie outside the floor, so nothing is hit.
            Assert.False(tree.GetIntersectingPolygon(ref outside, out hit));

            Intersection inter;
            Assert.True(tree.RayTest(down, 6, out inter));
            // The floor is 5 units below the start, so a test length of 6 reaches it and a length
            // of 4 stops short.
            Assert.Equal(5, inter.Depth, 4);
            Assert.False(tree.RayTest(down, 4, out inter));

            var box = new BoundingBox(new Vector3(0, -1, 0), new Vector3(2, 1, 2));
            var leaves = new List<OCTreeNode>();
            // Only leaves that overlap the box come back, and there are fewer of them than all the
            // leaves.
            Assert.True(tree.GetIntersectingNodes(ref box, ref leaves));
            Assert.All(leaves, n => Assert.Empty(n.Children));
            Assert.All(leaves, n => Assert.True(n.Bounds.Intersects(box)));
            Assert.True(leaves.Count < nodes.Count(n => n.Children.Count == 0));
            var all = new List<OCTreeNode>();
            tree.GetAllIntersecting(ref down, ref all);
            // The ray walk starts at the root, so the root is listed first.
            Assert.Same(tree.Root, all[0]);

            var sphere = new BoundingSphere(new Vector3(5.5f, 0.5f, 5.5f), 0.75f);
            var velocity = Vector3.Down;
            var touching = new List<OCTreeIntersection>();
            Assert.True(tree.GetIntersectingPolygons(ref sphere, ref velocity, ref touching));
            // A radius of 0.75 centred 0.5 above the floor sinks 0.75 - 0.5 = 0.25 into it.
            Assert.Equal(0.25f, touching[0].IntersectionDepth, 4);
        }

        [Fact]
        public void OCTreeMovesSpheresOverTheFloorAndCullsNodesOutsideTheFrustum()
        {
            var tree = Floor();
            var sphere = new BoundingSphere(new Vector3(5, 1.2f, 5), 1);
            var velocity = new Vector3(0.5f, -0.5f, 0);
            tree.MoveSphere(ref sphere, ref velocity, 0.5f);
            // Moved down and along x, the radius-1 sphere is held on top of the floor and slides
            // forward, and its x velocity comes back reduced through the ref argument.
            Assert.True(sphere.Center.Y >= 0.999f);
            Assert.True(sphere.Center.X > 5.2f);
            Assert.True(velocity.X < 0.5f);

            // The camera looks almost straight down, so Forward serves as up, and the 0.1 offset
            // in z keeps the view direction off the vertical.
            var view = Matrix.CreateLookAt(new Vector3(2, 3, 2), new Vector3(2, 0, 1.9f), Vector3.Forward);
            var frustum = new BoundingFrustum(view * Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 0.1f, 10));
            var visible = new List<VisibleOCTreeNode>();
            Assert.True(tree.FrustumCull(frustum, new Vector3(2, 3, 2), ref visible));
            Assert.NotEmpty(visible);
            Assert.All(visible, v => Assert.NotEqual(ContainmentType.Disjoint, frustum.Contains(v.Node.Bounds)));
            var everything = new List<VisibleOCTreeNode>();
            var world = Matrix.CreateTranslation(0, 1, 0);
            var viewProjection = frustum.Matrix;
            // The overload with a world matrix returns false here, yet it collects more nodes than
            // the plain cull and leaves the frustum's matrix as it was.
            Assert.False(tree.FrustumCull(frustum, Vector3.Zero, ref world, ref everything));
            Assert.True(everything.Count > visible.Count);
            Assert.Equal(viewProjection, frustum.Matrix);
        }

        private static void Run(Core core, int frames)
        {
            // Each update passes 1/30 of a second as elapsed time, while total time stays zero.
            for (int i = 0; i < frames; i++) core.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 30.0)));
        }

        [Fact]
        public void SphereDroppedOntoAnOCTreeGroundComesToRest()
        {
            fx.WithCore(core =>
            {
                core.PhysicsManager3D.AddObject(Floor());
                var ball = new CollisionSphere { Position = new Vector3(5, 4, 5), LinearVelocity = new Vector3(0.2f, 0, 0) };
                core.PhysicsManager3D.AddObject(ball);
                // 90 updates are three simulated seconds to land; 30 more check that the ball no
                // longer moves.
                Run(core, 90);
                var rest = ball.Position;
                Run(core, 30);
                Assert.InRange(ball.Position.Y, 0.99f, 1.1f);
                Assert.True(Vector3.Distance(rest, ball.Position) < 0.05f);
                Assert.True(ball.LinearVelocity.Length() < 0.05f);
                Assert.NotEmpty(ball.Intersections);
            });
        }

        [Fact]
        public void SolidBoxesStopSpheresAndTriggersOnlyReport()
        {
            fx.WithCore(core =>
            {
                var reports = new List<string>();
                // EventRepeat 1 keeps the trigger to a single report, although the ball falls all
                // the way through it.
                var trigger = new CollisionBBox { ObjectType = PhysicObjectType.Trigger, Position = new Vector3(0, 0, 0), Scale = new Vector3(4), EventRepeat = 1 };
                trigger.OnCollision += o => reports.Add("trigger");
                var solid = new CollisionBBox { ObjectType = PhysicObjectType.Static, Position = new Vector3(0, -12, 0), Scale = new Vector3(4) };
                var ball = new CollisionSphere { Position = new Vector3(0, 5, 0) };
                foreach (var o in new IPhysicObject3D[] { trigger, solid, ball }) core.PhysicsManager3D.AddObject(o);

                Run(core, 60);

                Assert.Equal(new[] { "trigger" }, reports);
                Assert.Equal(1, trigger.ExecCount);
                // The solid box below stops the ball: its velocity is zero, it stays touching the
                // box, and it does not move over ten more frames.
                Assert.Equal(Vector3.Zero, ball.LinearVelocity);
                Assert.True(solid.Bounds.Intersects(ball.Sphere));
                var stopped = ball.Position;
                Run(core, 10);
                Assert.Equal(stopped, ball.Position);

                // Handed the box first, a trigger box still only reports the sphere.
                var gate = new CollisionBBox { ObjectType = PhysicObjectType.Trigger, Scale = new Vector3(4) };
                // The gate is never added to the manager, so it is updated by hand and then passed
                // to the solver directly, box first.
                gate.Update();
                IPhysicObject3D seen = null;
                gate.OnCollision += o => seen = o;
                var passing = new CollisionSphere { LinearVelocity = Vector3.Down };
                float dt = 1 / 30f;
                new SphereBBoxSolver().Solve(gate, passing, ref dt);
                Assert.Same(passing, seen);
                Assert.Equal(Vector3.Down, passing.LinearVelocity);
            });
        }

        [Fact]
        public void SpheresDeflectEachOtherAndTriggerSpheresLetThemPass()
        {
            fx.WithCore(core =>
            {
                // With gravity off, only the set velocities move the spheres.
                core.PhysicsManager3D.Options.Gravity = Vector3.Zero;
                var hits = new List<string>();
                var mover = new CollisionSphere { Position = new Vector3(-3, 0, 0), LinearVelocity = new Vector3(3, 0, 0) };
                var sensor = new CollisionSphere { Position = new Vector3(0, 0, 0), ObjectType = PhysicObjectType.Trigger };
                mover.OnCollision += o => hits.Add(o == sensor ? "mover saw sensor" : "mover saw ?");
                sensor.OnCollision += o => hits.Add("sensor saw mover");
                // Two solid spheres meeting a little off centre.
                var left = new CollisionSphere { Position = new Vector3(-3, 0, 20), LinearVelocity = new Vector3(3, 0, 0) };
                // The 0.5 offset in y tilts the contact, which gives each sphere a y component
                // after the hit; z of 20 keeps this pair apart from the first.
                var right = new CollisionSphere { Position = new Vector3(3, 0.5f, 20), LinearVelocity = new Vector3(-3, 0, 0) };
                foreach (var o in new IPhysicObject3D[] { mover, sensor, left, right }) core.PhysicsManager3D.AddObject(o);

                Run(core, 45);

                Assert.Contains("mover saw sensor", hits);
                Assert.Contains("sensor saw mover", hits);
                // The mover passes the trigger sensor with its velocity intact, both sides report
                // the contact, and the sensor itself never moves.
                Assert.Equal(new Vector3(3, 0, 0), mover.LinearVelocity);
                Assert.True(mover.Position.X > 0);
                Assert.Equal(Vector3.Zero, sensor.Position);
                // Each turned back and away from the other, with the speed it had.
                Assert.True(left.LinearVelocity.X < 0 && left.LinearVelocity.Y < 0);
                Assert.True(right.LinearVelocity.X > 0 && right.LinearVelocity.Y > 0);
                // The speed of 3 is kept, and the two never pass through each other.
                Assert.Equal(3, left.LinearVelocity.Length(), 3);
                Assert.True(left.Position.X < right.Position.X);
            });
        }

        [Fact]
        public void SpheresStopAgainstBoxWalls()
        {
            fx.WithCore(core =>
            {
                core.PhysicsManager3D.Options.Gravity = Vector3.Zero;
                var wall = new CollisionBox { ObjectType = PhysicObjectType.Static, Position = Vector3.Zero, Scale = new Vector3(1, 10, 10), Orientation = Quaternion.Identity };
                var ball = new CollisionSphere { Position = new Vector3(-4, 0, 0), LinearVelocity = new Vector3(3, 0, 0) };
                // This one meets the face away from its centre, nearer its -Z edge.
                var offCentre = new CollisionSphere { Position = new Vector3(-4, 0, -3), LinearVelocity = new Vector3(3, 0, 0) };
                foreach (var o in new IPhysicObject3D[] { wall, ball, offCentre }) core.PhysicsManager3D.AddObject(o);

                Run(core, 60);

                // The sphere on centre and the one off centre both stop with zero velocity, their
                // centres between x -2 and -0.5, in front of the wall's face.
                Assert.Equal(Vector3.Zero, ball.LinearVelocity);
                Assert.InRange(ball.Position.X, -2, -0.5f);
                Assert.Equal(Vector3.Zero, offCentre.LinearVelocity);
                Assert.InRange(offCentre.Position.X, -2, -0.5f);

                // A plane built from its centre and normal lies there and faces that way.
                Intersection inter;
                var plane = CollisionPlane3D.CalculateFromPlane(new Vector3(0, 0, 5), Vector3.Backward, new Vector3(2, 2, 0));
                // The sphere centre is 0.5 in front of the z = 5 plane, within its radius 1, so it
                // intersects and reports Backward, which is +z.
                Assert.True(plane.Intersects(new BoundingSphere(new Vector3(1.5f, -1.5f, 5.5f), 1), out inter));
                Assert.Equal(Vector3.Backward, inter.Normal);
            });
        }
    }
}
