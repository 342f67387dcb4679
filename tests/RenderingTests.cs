/*
 * Checks the engine's rendering and camera code by running real frames through the shared engine
 * fixture and reading back the results. Most tests add a camera and controls to the core's
 * ControlManager and call EngineFixture.Frame. They then index the BackBuffer array as x + y *
 * EngineFixture.Width and test colours with small predicates, or read the counters the 3D renderer
 * keeps for the last frame. Other tests call a camera's Draw directly and check the matrices and
 * frustum it builds, or drive the input cameras through set keys and mouse positions. The Camera2D
 * test checks pure maths without the core.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.Rendering;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shares the "Engine" collection with the pathfinding tests, so these run against the same
    /// fixture and never alongside them.
    /// </summary>
    [Collection("Engine")]
    public class RenderingTests
    {
        private readonly EngineFixture fx;

        /// <summary>
        /// The EngineFixture comes from xUnit's collection fixture.
        /// </summary>
        public RenderingTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void IrisBasicRendererDrawsAVisibleActorSeenByTheCamera()
        {
            fx.WithCore(core =>
            {
                // The camera sits 10 units out on Z looking at the origin. It is also added as a
                // control so that frames update it.
                var camera = new TargetCamera3D { Position = new Vector3(0, 0, 10), Target = Vector3.Zero };
                core.CameraManager.Camera3D = camera;
                core.ControlManager.AddControl(camera);
                var quad = new[] { new Vector3(-2, -2, 0), new Vector3(-2, 2, 0), new Vector3(2, 2, 0), new Vector3(2, -2, 0) };
                // Six indices give two triangles forming one red 4 by 4 quad at the origin, facing
                // the camera.
                var actor = new ActorControl { Model = EngineFixture.MakeModel(core.GraphicsDevice, quad, new[] { 0, 1, 2, 0, 2, 3 }, Color.Red) };
                core.ControlManager.AddControl(actor);
                // The cast only works because the core's 3D renderer here is an
                // IrisRenderManagerBasic. Its counters describe the last frame.
                var iris = (IrisRenderManagerBasic)core.RenderManager3D;

                EngineFixture.Frame(core);
                Assert.Equal(1, iris.MeshesDrawn);
                Assert.Equal(2, iris.TrianglesDrawn);
                var pixels = EngineFixture.BackBuffer(core);
                Func<Color, bool> red = c => c.R > 100 && c.G < 60 && c.B < 60;
                // (400, 240) is the screen centre, which the quad covers, while (20, 20) near the
                // corner lies outside it.
                Assert.True(red(pixels[400 + 240 * EngineFixture.Width]));
                Assert.False(red(pixels[20 + 20 * EngineFixture.Width]));

                // Moved 3 to the right, the quad covers x = 500 on the centre row but no longer
                // covers x = 300.
                actor.Position = new Vector3(3, 0, 0);
                EngineFixture.Frame(core);
                pixels = EngineFixture.BackBuffer(core);
                Assert.True(red(pixels[500 + 240 * EngineFixture.Width]));
                Assert.False(red(pixels[300 + 240 * EngineFixture.Width]));

                // An offset moves the drawn actor, not its Position, which may be written back.
                actor.TranslationOffset = new Vector3(3, 0, 0);
                actor.Position = Vector3.Zero;
                // Reading Position and writing it straight back must not fold the offset into it.
                actor.Position = actor.Position;
                Assert.Equal(Vector3.Zero, actor.Position);
                EngineFixture.Frame(core);
                pixels = EngineFixture.BackBuffer(core);
                Assert.True(red(pixels[500 + 240 * EngineFixture.Width]));
                Assert.False(red(pixels[300 + 240 * EngineFixture.Width]));
                // Cleared so that the culling checks below use the plain Position.
                actor.TranslationOffset = Vector3.Zero;

                // At x = 100 the actor leaves the view and is culled, so no mesh is drawn.
                actor.Position = new Vector3(100, 0, 0);
                EngineFixture.Frame(core);
                Assert.Equal(0, iris.MeshesDrawn);
                actor.Position = Vector3.Zero;
                // An invisible actor inside the view is skipped in the same way.
                actor.Visiblity = ActorVisibility.Invisible;
                EngineFixture.Frame(core);
                Assert.Equal(0, iris.MeshesDrawn);
            });
        }

        [Fact]
        public void ShapeDrawerDrawsASpotLightsConeAPlaneAndACapsuleWhereTheyAre()
        {
            fx.WithCore(core =>
            {
                // The light at (-12, 10, 0) points along +X with range 12, so its cone's axis ends
                // at (0, 10, 0).
                var light = new Nucleus.Rendering.SpotLight { Position = new Vector3(-12, 10, 0), Direction = Vector3.Right, Range = 12 };
                // End lies to the left of Start, so the capsule runs backwards along X from 12 to
                // 4 at y = -8.
                var capsule = new Nucleus.Physics3D.Internal.CollisionCapsule { Start = new Vector3(12, -8, 0), End = new Vector3(4, -8, 0), Radius = 2 };
                var camera = new TargetCamera3D { Position = new Vector3(0, 0, 60), Target = Vector3.Zero };
                core.CameraManager.Camera3D = camera;
                core.ControlManager.AddControl(camera);
                // Running a frame first lets the camera build the View and Projection that the
                // drawn helper below projects with.
                EngineFixture.Frame(core);
                var shapes = core.RenderManager3D.ShapeDrawer;
                // The cone goes last: it leaves its colour on the drawer's effect.
                shapes.Submit(new Plane(Vector3.Backward, 5), Color.Lime);
                shapes.Submit(capsule, Color.Blue);
                shapes.Submit(light.GetCone(), Color.Red);
                // Only Draw is called, so the submitted shapes are drawn without another update.
                core.Draw(new GameTime());

                var pixels = EngineFixture.BackBuffer(core);
                // Projects a world point to screen pixels with the camera's matrices, then reports
                // whether any pixel in the 5 by 5 square around it passes the colour test.
                Func<Vector3, Func<Color, bool>, bool> drawn = (point, test) =>
                {
                    var p = core.GraphicsDevice.Viewport.Project(point, camera.Projection, camera.View, Matrix.Identity);
                    return EngineFixture.Count(pixels, new Rectangle((int)p.X - 2, (int)p.Y - 2, 5, 5), test) > 0;
                };
                // The cone's base, 15 degrees about its axis, stands across its axis at the range.
                float baseRadius = 12 * (float)Math.Tan(MathHelper.ToRadians(15));
                Assert.True(drawn(new Vector3(0, 10 + baseRadius, 0), c => c.R > 150 && c.G < 80));
                Assert.True(drawn(new Vector3(0, 10 - baseRadius, 0), c => c.R > 150 && c.G < 80));
                // Twice that radius above the axis lies outside the cone, so nothing red should be
                // there.
                Assert.False(drawn(new Vector3(0, 10 + 2 * baseRadius, 0), c => c.R > 150 && c.G < 80));
                // The plane z = -5 (its points p give Normal.p + D = 0) is a square of half side 15.
                Assert.True(drawn(new Vector3(0, 15, -5), c => c.G > 150 && c.R < 80));
                // The capsule's box holds both ends whatever their order.
                Assert.True(drawn(new Vector3(14, -6, 2), c => c.B > 150 && c.R < 80));
                // With radius 2 the box spans x from 2 to 14, y from -10 to -6 and z from -2 to 2.
                // These two points are opposite corners of that box.
                Assert.True(drawn(new Vector3(2, -10, 2), c => c.B > 150 && c.R < 80));
            });
        }

        [Fact]
        public void RenderTargetsWithoutADepthArgumentTakeTheDepthFormatOfTheQuality()
        {
            fx.WithCore(core =>
            {
                // A new manager, not the core's, is given Low quality options before it makes any
                // target.
                var targets = new DefaultRenderTargetManager();
                targets.ApplyOptions(new RenderingOptions { RenderTargetQuality = RenderingQuality.Low });
                // No depth argument is passed, so the format has to come from the quality. The
                // using block disposes the target.
                using (var target = targets.MakeRenderTarget2D(8, 8))
                {
                    Assert.Equal(DepthFormat.Depth16, target.DepthStencilFormat);
                }
            });
        }

        [Fact]
        public void RenderManager2DOutlinesSpriteFontTextInBlackAndClipsToAMaskPastTheLeftEdge()
        {
            fx.WithCore(core =>
            {
                // The gray backdrop under the text gives the black outline something to stand out
                // against.
                var backdrop = new SpriteControl { Texture = EngineFixture.Solid(core.GraphicsDevice, Color.Gray), UseCamera = false, Bounds = new Rectangle(250, 0, 400, 150) };
                var text = new SpriteControl { Font = core.ContentManager.Load<SpriteFont>("fonts\\nFont18"), Text = "Outlined", Outline = 2, UseCamera = false, Position = new Vector2(300, 50) };
                // The sprite spans x from -50 to 250, but its mask ends at x 100 and the screen
                // starts at 0, so only x from 0 to 100 shows.
                var masked = new SpriteControl { Texture = EngineFixture.Solid(core.GraphicsDevice, Color.Red), UseCamera = false, Bounds = new Rectangle(-50, 200, 300, 100), Mask = new Rectangle(-50, 200, 150, 100) };
                core.ControlManager.AddControl(backdrop);
                core.ControlManager.AddControl(text);
                core.ControlManager.AddControl(masked);
                EngineFixture.Frame(core);

                var pixels = EngineFixture.BackBuffer(core);
                // More than 20 near-black pixels within the text's bounds show that the outline
                // was drawn.
                Assert.True(EngineFixture.Count(pixels, text.Bounds, c => c.R < 40 && c.G < 40 && c.B < 40) > 20);
                // The rectangle reaches x 150, yet exactly 100 by 100 red pixels are expected, so
                // nothing past the mask's edge at 100 may be red.
                Assert.Equal(100 * 100, EngineFixture.Count(pixels, new Rectangle(0, 200, 150, 100), c => c.R > 150 && c.G < 80));

                // Between BeginImmediate and EndImmediate the drawer draws at once.
                var drawer = core.RenderManager2D.Drawer;
                drawer.BeginImmediate();
                drawer.DrawRectangle(new Rectangle(600, 300, 20, 20), Color.Blue);
                drawer.EndImmediate();
                // Exactly 400 pure blue pixels in a larger 40 by 40 window means the square was
                // drawn at its size and nothing spilled around it.
                Assert.Equal(20 * 20, EngineFixture.Count(EngineFixture.BackBuffer(core), new Rectangle(590, 290, 40, 40), c => c == Color.Blue));
            });
        }

        [Fact]
        public void AnOnDemandActorOutOfRangeCountsAsNotLoadedOnceAFrame()
        {
            fx.WithCore(core =>
            {
                // The far plane at 100 leaves the actor at z -1000 well out of range.
                var camera = new TargetCamera3D { Position = new Vector3(0, 0, 10), Target = Vector3.Zero, FarPlane = 100 };
                core.CameraManager.Camera3D = camera;
                core.ControlManager.AddControl(camera);
                var actor = new ActorControl { LoadOnDemand = true, OnDemandSize = 5, ModelPlace = "models\\otto\\otto", Position = new Vector3(0, 0, -1000) };
                core.ControlManager.AddControl(actor);
                var iris = (IrisRenderManagerBasic)core.RenderManager3D;

                EngineFixture.Frame(core);
                // Two frames still give a count of 1, so the count restarts each frame rather than
                // adding up, and the model stays unloaded.
                EngineFixture.Frame(core);
                Assert.Null(actor.Model);
                Assert.Equal(1, iris.ModelsNotLoaded);
            });
        }

        [Fact]
        public void NucleusFontTextCastsItsShadowTheSameWayInEveryDrawStringOverload()
        {
            fx.WithCore(core =>
            {
                var font = core.ContentManager.Load<NucleusFont>("fonts\\nFont18");
                var drawer = core.RenderManager2D.Drawer;
                // The drawer writes straight into the cleared back buffer between Begin and End,
                // without running a frame.
                core.GraphicsDevice.Clear(Color.Black);
                drawer.Begin();
                // Both calls draw the same white text with the same red shadow, 200 pixels apart:
                // one through the short overload and one through the scaling overload.
                drawer.DrawString(font, "Shadow", new Vector2(100, 100), Color.White, 3, Color.Red, 0);
                drawer.DrawString(font, "Shadow", new Vector2(100, 300), Color.White, 3, Color.Red, 0, 0, Vector2.Zero, Vector2.One);
                drawer.End();

                var pixels = EngineFixture.BackBuffer(core);
                // Red pixels in the upper row show that the shadow was drawn.
                Assert.True(EngineFixture.Count(pixels, new Rectangle(80, 80, 200, 80), c => c.R > 150 && c.G < 80) > 20);
                // Every pixel of the 200 by 80 upper box must equal the one 200 rows below it, so
                // both overloads must render identically.
                for (int y = 80; y < 160; y++)
                    for (int x = 80; x < 280; x++)
                        Assert.Equal(pixels[x + y * EngineFixture.Width], pixels[x + (y + 200) * EngineFixture.Width]);

                // The scaling overloads place the text by its origin.
                core.GraphicsDevice.Clear(Color.Black);
                drawer.Begin();
                // (150, 100) less the origin (50, 0) puts the first text at (100, 100). (400, 100)
                // less (300, -200) puts the second at (100, 300), straight below it.
                drawer.DrawString(font, "Origin", new Vector2(150, 100), Color.White, 0, new Vector2(50, 0), 1f);
                drawer.DrawString(font, "Origin", new Vector2(400, 100), Color.White, 0, new Vector2(300, -200), Vector2.One);
                drawer.End();
                pixels = EngineFixture.BackBuffer(core);
                Assert.True(EngineFixture.Count(pixels, new Rectangle(80, 80, 200, 80), c => c == Color.White) > 20);
                // The box is widened to 400 pixels so that it would catch the second text had it
                // been drawn at its position of 400 instead of at 100.
                for (int y = 80; y < 160; y++)
                    for (int x = 80; x < 480; x++)
                        Assert.Equal(pixels[x + y * EngineFixture.Width], pixels[x + (y + 200) * EngineFixture.Width]);
            });
        }

        [Fact]
        public void CustomResolutionOfAnotherRatioSitsBetweenEqualBars()
        {
            fx.WithCore(core =>
            {
                var manager = (DefaultRenderManager2D)core.RenderManager2D;
                manager.ApplyCustomResolution(400, 400, true);
                // 400x400 fills the 480 high screen at 1.2 times, 480 wide, leaving 160 either side.
                Assert.Equal(new Vector2(1.2f), manager.CustomResolutionFactor);
                // 1.2 is the smaller of 800 / 400 and 480 / 400, so the square is fitted to the
                // height. The viewport's x of 160 is the width of the left bar.
                Assert.Equal(new Rectangle(160, 0, 480, 480), manager.CustomResolutionViewport.Value.Bounds);
            });
        }

        [Fact]
        public void BezierCurveRunsFromItsFirstPointToItsLast()
        {
            fx.WithCore(core =>
            {
                // Two points, each with a control handle, running from (100, 100) to (700, 100).
                var curve = new BezierCurve2D { Tesselation = 4 };
                curve.AddPoint(new Vector2(100, 100), new Vector2(100, 300));
                curve.AddPoint(new Vector2(700, 100), new Vector2(700, 300));
                core.ControlManager.AddControl(curve);
                EngineFixture.Frame(core);
                var pixels = EngineFixture.BackBuffer(core);
                Func<Color, bool> red = c => c.R > 200 && c.G < 80 && c.B < 80;
                // Red pixels within 20 of each end show that the curve reaches both.
                Assert.True(EngineFixture.Count(pixels, new Rectangle(100, 100, 20, 20), red) > 0);
                Assert.True(EngineFixture.Count(pixels, new Rectangle(680, 100, 20, 20), red) > 0);
            });
        }

        [Fact]
        public void GeneratedSphereHoldsItsPositionsAndNormals()
        {
            fx.WithCore(core =>
            {
                var mesh = NucleusModel.GenerateSphereMesh(2, 8).Meshes[0];
                var vertices = new VertexExtensions.VertexPositionNormal[mesh.NumVertices];
                // The vertex buffer is read back in the VertexPositionNormal layout.
                mesh.VertexBuffer.GetData(vertices);
                // Every position has length 1 and equals its own normal, as on a unit sphere
                // centred at the origin.
                Assert.All(vertices, v => Assert.True(Vector3.Distance(v.Position, v.Normal) < 1e-5f && Math.Abs(v.Position.Length() - 1) < 1e-5f));
            });
        }

        /// <summary>
        /// Only full containment counts, so a point the frustum merely touches does not.
        /// </summary>
        private static bool Sees(ICamera3D camera, Vector3 point)
        {
            return camera.Frustum.Contains(point) == ContainmentType.Contains;
        }

        [Fact]
        public void FreeArcBallAndTargetCamerasBuildTheirViews()
        {
            fx.WithCore(core =>
            {
                var free = new FreeCamera3D { Position = new Vector3(1, 2, 3), RotationRadians = new Vector3(0, MathHelper.PiOver2, 0) };
                free.Draw();
                // After Draw the target lies one unit along -X at (0, 2, 3), so the camera looks
                // toward -X. A point at x = -5 is seen, while one at x = 8, behind it, is not.
                Assert.True(Vector3.Distance(new Vector3(0, 2, 3), free.Target) < 1e-4f);
                Assert.True(Sees(free, new Vector3(-5, 2, 3)));
                Assert.False(Sees(free, new Vector3(8, 2, 3)));
                free.Ortographic = true;
                free.Draw();
                // An orthographic projection of width w has M11 = 2 / w, so the view is as wide as
                // the screen in pixels.
                Assert.Equal(2f / EngineFixture.Width, free.Projection.M11, 6);

                var arc = new ArcBallCamera3D { Distance = 4 };
                arc.Draw();
                // With Distance 4 and no rotation, the camera sits 4 back on -Z and 0.5 up.
                Assert.Equal(new Vector3(0, 0.5f, -4), arc.Position);
                // In view space the target lies 4 straight ahead down -Z, so the camera looks
                // straight at it.
                Assert.Equal(new Vector3(0, 0, -4), Vector3.Transform(arc.Target, arc.View));
                arc.RotationRadians = new Vector3(0, MathHelper.Pi, 0);
                arc.Draw();
                // Half a turn of yaw swings the camera round to the other side, on +Z.
                Assert.True(Vector3.Distance(new Vector3(0, 0.5f, 4), arc.Position) < 1e-4f);
                Assert.True(Sees(arc, arc.Target));

                // Looking down from 10 above, the orthographic view is 20 wide, which gives a half
                // width of 10.
                var target = new TargetCamera3D { Position = new Vector3(0, 10, 0.01f), Target = Vector3.Zero, Ortographic = true, OrtographicViewportSize = new Point(20, 10) };
                target.Draw();
                // x = 9 lies within the half width, and x = 11 lies outside it.
                Assert.True(Sees(target, new Vector3(9, 0, 0)));
                Assert.False(Sees(target, new Vector3(11, 0, 0)));
                Assert.Equal(target.FarPlane * target.FarPlane, target.FarPlaneSquared);
            });
        }

        [Fact]
        public void InputFreeCameraFliesWithTheKeysAlongItsHeading()
        {
            fx.WithCore(core =>
            {
                // Speed 10 with half-second frames gives 5 units a frame.
                var camera = new InputFreeCamera3D { Speed = 10 };
                core.ControlManager.AddControl(camera);
                EngineFixture.Frame(core);
                EngineFixture.SetKeys(Keys.W);
                // With W set, the first frame moves nothing and the second moves 5 along -Z. Once
                // D is added, the third frame still moves 5 along -Z and the fourth moves 5 along
                // the diagonal, 5 × √0.5 on each of -Z and +X.
                EngineFixture.Frame(core, 0.5);
                EngineFixture.Frame(core, 0.5);
                EngineFixture.SetKeys(Keys.W, Keys.D);
                EngineFixture.Frame(core, 0.5);
                EngineFixture.Frame(core, 0.5);
                // The camera reads the keys the input manager took in the frame before.
                Assert.Equal(-10 - 5 * (float)Math.Sqrt(0.5), camera.Position.Z, 3);
                // W and D together move along a unit diagonal, no faster than W alone.
                Assert.Equal(5 * (float)Math.Sqrt(0.5), camera.Position.X, 3);
            });
        }

        [Fact]
        public void RecentredInputFreeCameraYawsWithASideMove()
        {
            fx.WithCore(core =>
            {
                var camera = new InputFreeCamera3D { SetMousePosition = true, Sensitivity = 0.1f };
                core.ControlManager.AddControl(camera);
                // Two frames with the cursor centred come before the move.
                EngineFixture.Frame(core);
                EngineFixture.Frame(core);
                var before = camera.RotationRadians;
                Mouse.SetPosition(EngineFixture.Width / 2 + 30, EngineFixture.Height / 2);
                // Two 1-second frames follow the move. 30 pixels × 0.1 gives the 3 radians of yaw
                // expected below.
                EngineFixture.Frame(core, 1);
                EngineFixture.Frame(core, 1);
                // Moving right turns the view right, as a right drag does, and does not pitch.
                Assert.Equal(before.Y - 3, camera.RotationRadians.Y, 3);
                Assert.Equal(before.X, camera.RotationRadians.X, 3);
            });
        }

        [Fact]
        public void MouseRayMeetsTheGroundUnderTheCursor()
        {
            fx.Run(() =>
            {
                var device = fx.Graphics.GraphicsDevice;
                // The eye is at (0, 10, 10) looking at the origin, so the ray through the screen
                // centre follows the view direction down to it.
                var view = Matrix.CreateLookAt(new Vector3(0, 10, 10), Vector3.Zero, Vector3.Up);
                var projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 0.1f, 100);
                var world = Matrix.Identity;
                Mouse.SetPosition(EngineFixture.Width / 2, EngineFixture.Height / 2);
                Vector3 ground;
                Ray ray;
                Nucleus.Input.MouseUtil.GetRayFromMouse(device, ref view, ref projection, ref world, out ground, out ray);
                // ground is where the ray meets the ground, which is expected to be the origin
                // within 0.05.
                Assert.True(Vector3.Distance(Vector3.Zero, ground) < 0.05f);
            });
        }

        [Fact]
        public void Camera2DWorldScalesRotatesAndMovesAndItsInverseUndoesIt()
        {
            // Runs without the fixture, because Draw alone builds World and InverseWorld.
            var camera = new Camera2D { Position = new Vector2(10, 20), Distance = 2, DegreesRotation = 90 };
            camera.Draw();
            var moved = Vector2.Transform(new Vector2(1, 0), camera.World);
            // (1, 0) scaled by Distance 2 gives (2, 0), the 90° turn gives (0, 2), and moving by
            // (10, 20) gives (10, 22). The order is scale, then rotate, then translate.
            Assert.True(Vector2.Distance(new Vector2(10, 22), moved) < 1e-4f);
            // InverseWorld takes the moved point back to (1, 0).
            Assert.True(Vector2.Distance(new Vector2(1, 0), Vector2.Transform(moved, camera.InverseWorld)) < 1e-4f);
            camera.Position = new Vector2(0, 0);
            // Changing Position leaves Distance unchanged.
            Assert.Equal(2, camera.Distance);
        }
    }
}
