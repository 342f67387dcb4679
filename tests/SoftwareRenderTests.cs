/*
 * Checks the CPU rasteriser two ways: directly on a SoftwareGraphicsDevice driven by a
 * BasicCPUEffect, and through a core started with RenderingType.Software that draws an actor each
 * frame. Both place the camera ten units out on the z axis looking at the origin, so a triangle in
 * the z=0 plane lands in the middle of the image and its depth is its distance from the eye.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Nucleus.Rendering;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class SoftwareRenderTests
    {
        private readonly EngineFixture fx;

        public SoftwareRenderTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        private static readonly Vector3 Eye = new Vector3(0, 0, 10);

        /// <summary>
        /// The light sits at the eye, so a triangle with a Backward normal faces it; near and far
        /// planes of 1 and 100 keep the tested depths of 5 to 15 in range.
        /// </summary>
        private static BasicCPUEffect Effect(float aspect)
        {
            return new BasicCPUEffect
            {
                View = Matrix.CreateLookAt(Eye, Vector3.Zero, Vector3.Up),
                Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspect, 1, 100),
                CameraPosition = Eye,
                LightPosition = Eye,
            };
        }

        private static void Triangle(SoftwareGraphicsDevice device, float z)
        {
            // Spans -2 to 2 in x and y, so at each tested z it covers the screen center.
            device.DrawTriangle(new Vector3(-2, -2, z), new Vector3(0, 2, z), new Vector3(2, -2, z), Vector2.Zero, Vector2.UnitY, Vector2.One, Vector3.Backward, Eye);
        }

        [Fact]
        public void SoftwareDeviceRastersLitTrianglesWithADepthTest()
        {
            var device = new SoftwareGraphicsDevice(64, 48);
            // Drawing before ApplyEffect has no effect set and throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Triangle(device, 0));
            device.ApplyEffect(Effect(64 / 48f));
            device.Clear(Color.Black);

            Triangle(device, 0);
            // Column 32, row 24 in a 64-wide buffer: the pixel at the image center.
            int center = 32 + 24 * 64;
            Assert.NotEqual(Color.Black, device.Backbuffer.Data[center]);
            Assert.Equal(Color.Black, device.Backbuffer.Data[0]);
            Assert.Equal(10, device.DepthBuffer.Data[center], 2);
            // Pixels no triangle covers keep the cleared depth of float.MaxValue.
            Assert.Equal(float.MaxValue, device.DepthBuffer.Data[0]);

            // At z=-5 the triangle is 15 from the eye, behind the stored 10, so the depth test
            // rejects it; at z=5 it is 5 away and replaces it.
            Triangle(device, -5);
            Assert.Equal(10, device.DepthBuffer.Data[center], 2);
            Triangle(device, 5);
            Assert.Equal(5, device.DepthBuffer.Data[center], 2);

            // Resizing reallocates the back buffer, which is expected to hold 32*24 black pixels.
            device.SetInternalResolution(32, 24);
            Assert.Equal(32 * 24, device.Backbuffer.Data.Length);
            Assert.All(device.Backbuffer.Data, c => Assert.Equal(Color.Black, c));
        }

        [Fact]
        public void SoftwareCoreDrawsItsVisibleActorsOntoTheScreen()
        {
            fx.WithCore(core =>
            {
                // A Software core uses the software Iris manager for 3D, whose device is drawn
                // into on each frame.
                var iris = Assert.IsType<IrisRenderManagerSoftware>(core.RenderManager3D);
                var camera = new TargetCamera3D { Position = Eye, Target = Vector3.Zero };
                core.ControlManager.AddControl(camera);
                core.CameraManager.Camera3D = camera;
                var mesh = new NucleusModelMeshData();
                mesh.Elements.Add(new NucleusModelMeshElementData { Usage = VertexElementUsage.Position, Array = new[] { new Vector3(-3, -3, 0), new Vector3(0, 3, 0), new Vector3(3, -3, 0) } });
                mesh.Elements.Add(new NucleusModelMeshElementData { Usage = VertexElementUsage.Normal, Array = new[] { Vector3.Backward, Vector3.Backward, Vector3.Backward } });
                mesh.Elements.Add(new NucleusModelMeshElementData { Usage = VertexElementUsage.TextureCoordinate, Array = new[] { Vector2.Zero, Vector2.Zero, Vector2.Zero } });
                mesh.Indices = new NucleusIndicesData { Indices = new[] { 0, 1, 2 } };
                var data = new NucleusModelData();
                data.MeshData.Add(mesh);
                var actor = core.ControlManager.AddControl(new ActorControl { Tag = data });
                iris.DefaultEffect.LightPosition = Eye;

                EngineFixture.Frame(core);
                // Column 200, row 120 of a 400-wide device buffer; with no light submitted the
                // actor stays black there.
                Assert.Equal(Color.Black, iris.GraphicsDevice.Backbuffer.Data[200 + 120 * 400]);

                iris.SubmitLight(new Nucleus.Rendering.DirectionalLight());
                EngineFixture.Frame(core);
                Assert.NotEqual(Color.Black, iris.GraphicsDevice.Backbuffer.Data[200 + 120 * 400]);
                // The final screen is checked again at column 400, row 240 and near the top-left
                // corner.
                var pixels = EngineFixture.BackBuffer(core);
                Assert.NotEqual(Color.Black, pixels[400 + 240 * EngineFixture.Width]);
                Assert.Equal(Color.Black, pixels[10 + 10 * EngineFixture.Width]);

                // Hiding the actor leaves that pixel black on the next frame.
                actor.Visiblity = ActorVisibility.Invisible;
                EngineFixture.Frame(core);
                Assert.Equal(Color.Black, iris.GraphicsDevice.Backbuffer.Data[200 + 120 * 400]);
            }, RenderingType.Software);
        }
    }
}
