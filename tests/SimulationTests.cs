/*
 * Exercises the 2D physics, particle and visual-script parts of the engine through a live Core
 * supplied by EngineFixture. Each test builds objects, registers them with the core's managers,
 * then advances time with Update, which sets only a frame's elapsed seconds. Particle tests call
 * AfterDraw after each step. Tests that check drawing read the back buffer through fixture helpers
 * and count pixels by colour. Being in the "Engine" collection, these tests don't run in parallel
 * with others in that collection.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Nucleus.Physics2D;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class SimulationTests
    {
        private readonly EngineFixture fx;

        public SimulationTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Total game time stays zero; only the frame's elapsed time is given.
        /// </summary>
        private static void Update(Core core, double seconds)
        {
            core.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }

        [Fact]
        public void BoxesFallUnderGravityAndComeToRestOnAnImmovableBox()
        {
            fx.WithCore(core =>
            {
                var ground = new Box2D(new Vector2(0, 100), 200, 20, 0) { Immovable = true };
                var falling = new Box2D(new Vector2(0, 0), 20, 20, 0);
                var beside = new Box2D(new Vector2(300, 0), 20, 20, 0);
                foreach (var box in new[] { ground, falling, beside }) core.PhysicsManager2D.AddObject(box);

                // Forty 0.2 s steps give eight seconds to settle. One further step that leaves the
                // position unchanged shows the box is at rest.
                for (int i = 0; i < 40; i++) Update(core, 0.2);
                var rest = falling.Position;
                Update(core, 0.2);

                Assert.Equal(rest, falling.Position);
                // The asserts take +Y as down. The range of 70 to 90 allows for a 20-unit box
                // sitting on the top edge of the ground, which is expected near y 90.
                Assert.InRange(rest.Y, 70, 90);
                Assert.NotEmpty(falling.CollisionInfo);
                Assert.Equal(new Vector2(0, 100), ground.Position);
                // At x 300 the box is clear of the 200-wide ground, so it falls past y 250 and
                // records no collisions.
                Assert.True(beside.Position.Y > 250);
                Assert.Empty(beside.CollisionInfo);
            });
        }

        [Fact]
        public void RotatedBoxesKeepTheirCornersAroundTheirPosition()
        {
            var box = new Box2D(new Vector2(100, 100), 40, 20, MathHelper.PiOver2);
            // Unrotated, the upper-left corner is offset (-20, -10) from the position. Turned by
            // π/2, that offset becomes (10, -20), giving (110, 80). The lower-right offset (20,
            // 10) becomes (-10, 20), giving (90, 120).
            Assert.Equal(110, box.UpperLeft.X, 3);
            Assert.Equal(80, box.UpperLeft.Y, 3);
            Assert.Equal(90, box.LowerRight.X, 3);
            Assert.Equal(120, box.LowerRight.Y, 3);
            Intersection2D hit;
            // The rotated box covers x 90 to 110 and y 80 to 120. A small box at (100, 85)
            // overlaps it; one at (120, 100) spans x 118 to 122 and lies outside.
            Assert.True(IntersectionUtil2D.Intersects(box, new Box2D(new Vector2(100, 85), 4, 4, 0), out hit));
            Assert.False(IntersectionUtil2D.Intersects(box, new Box2D(new Vector2(120, 100), 4, 4, 0), out hit));
        }

        /// <summary>
        /// A particle system drawn by the basic renderer, seen from z = 10 looking at the origin.
        /// </summary>
        private static ParticleSystem BasicParticles(Core core, out TargetCamera3D camera)
        {
            camera = new TargetCamera3D { Position = new Vector3(0, 0, 10), Target = Vector3.Zero };
            core.CameraManager.Camera3D = camera;
            camera.Draw();
            var system = new ParticleSystem { Renderer = new ParticleRendererBasic() };
            core.ControlManager.AddControl(system);
            return system;
        }

        [Fact]
        public void ParticlesMoveFadeAndDieAndTheBasicRendererDrawsThem()
        {
            fx.WithCore(core =>
            {
                var system = BasicParticles(core, out _);
                var emitter = new ParticleEmitter(3, system);
                emitter.Properties.MinLinearVelocity = emitter.Properties.MaxLinearVelocity = Vector3.Zero;
                emitter.Properties.Gravity = new Vector3(0, -10, 0);
                emitter.Properties.MaxTime = 1;
                emitter.Properties.StartFadeOutTime = 0.8f;

                // With min and max linear velocity at zero, the asserted x of 0.5 after 0.5 s
                // comes from the (1, 0, 0) passed here.
                system.EmitParticle(Vector3.Zero, new Vector3(1, 0, 0));
                Update(core, 0.5);
                system.AfterDraw();
                // A y of -2.5 means gravity updates the velocity before the position moves. vy =
                // -10 × 0.5 = -5, then y = -5 × 0.5 = -2.5, rather than the exact -1.25.
                Assert.Equal(new Vector3(0.5f, -2.5f, 0), emitter.Particles[0].Position);

                Update(core, 0.6);
                system.AfterDraw();
                // 1.1 s have now passed against a MaxTime of 1, so the particle dies and its slot
                // is emptied.
                Assert.Equal(0, emitter.ActiveParticles);
                Assert.Null(emitter.Particles[0]);

                for (int i = 0; i < 4; i++) system.EmitParticle(Vector3.Zero, Vector3.Zero);
                // Four emissions into three slots leave only three live particles.
                Assert.Equal(3, emitter.ActiveParticles);
                Assert.Equal(1, emitter.LastActiveParticle);

                emitter.Properties.Gravity = Vector3.Zero;
                // A MaxTime of 5 keeps the three new particles alive through the 0.6 s step before
                // drawing.
                emitter.Properties.MaxTime = 5;
                emitter.Properties.StartFadeOutTime = 4;
                core.GraphicsDevice.Clear(Color.Black);
                Update(core, 0.6);
                system.AfterDraw();
                var pixels = EngineFixture.BackBuffer(core);
                // The particles sit at the origin, straight ahead of the camera on the z axis. The
                // 10 × 10 square centred on (400, 240) is where they are expected on screen, and
                // over 90 of its 100 pixels must be near white. The top-left corner must stay
                // black.
                Assert.True(EngineFixture.Count(pixels, new Rectangle(395, 235, 10, 10), c => c.R > 200 && c.G > 200 && c.B > 200) > 90);
                Assert.Equal(0, EngineFixture.Count(pixels, new Rectangle(0, 0, 100, 100), c => c != Color.Black));
            });
        }

        [Fact]
        public void ParticlesLoseVelocityEachSecondWithoutTurningBack()
        {
            fx.WithCore(core =>
            {
                var system = BasicParticles(core, out _);
                var emitter = new ParticleEmitter(1, system);
                emitter.Properties.MinLinearVelocity = emitter.Properties.MaxLinearVelocity = emitter.Properties.Gravity = Vector3.Zero;
                emitter.Properties.LinearVelocityLoss = new Vector3(0.5f, 0, 0);
                emitter.Properties.MaxTime = 10;
                system.EmitParticle(Vector3.Zero, new Vector3(10, 0, 0));

                // Half the velocity a second goes at 0.3 s a frame: 15% a frame, never past zero.
                for (int i = 0; i < 10; i++)
                {
                    Update(core, 0.3);
                    system.AfterDraw();
                }
                // Taking a fixed share of the starting velocity each frame would give 10 − 10 ×
                // 0.15 × 10 = −5, and the particle would turn back. The expected value compounds
                // on what is left instead: 10 × 0.85^10 ≈ 1.97.
                Assert.Equal(10 * Math.Pow(0.85, 10), emitter.Particles[0].LinearVelocity.X, 3);
            });
        }

        [Fact]
        public void BasicParticleRendererWritesAFullEmittersQuads()
        {
            fx.WithCore(core =>
            {
                var system = BasicParticles(core, out _);
                var emitter = new ParticleEmitter(2, system);
                emitter.Properties.MinLinearVelocity = emitter.Properties.MaxLinearVelocity = emitter.Properties.Gravity = Vector3.Zero;
                emitter.EmitParticle(new Vector3(-2, 0, 0), Vector3.Zero);
                emitter.EmitParticle(new Vector3(2, 1, 0), Vector3.Zero);
                Update(core, 0.1);
                system.AfterDraw();

                // Every slot is live, so the ring starts and ends at slot 0.
                var quads = new VertexPositionColorTexture[2 * 4];
                ((ParticleBasicData)emitter.RenderingTag).VertexBuffer.GetData(quads);
                // Each particle has four vertices. Vertices 0 and 2 are taken as opposite corners,
                // so their midpoint must match the particle's position.
                for (int i = 0; i < 2; i++)
                    Assert.True(Vector3.Distance(emitter.Particles[i].Position, (quads[i * 4].Position + quads[i * 4 + 2].Position) / 2) < 1e-3f);

                // A larger emitter is drawn from buffers of its new size.
                emitter.MaxParticles = 4;
                Update(core, 0.1);
                system.AfterDraw();
                // After MaxParticles rises to 4, the next draw must produce a 16-vertex buffer.
                Assert.Equal(4 * 4, ((ParticleBasicData)emitter.RenderingTag).VertexBuffer.VertexCount);
            });
        }

        [Fact]
        public void BasicParticleRendererDrawsEachLiveParticleAtItsPlaceWithItsEmittersTexture()
        {
            fx.WithCore(core =>
            {
                TargetCamera3D camera;
                var system = BasicParticles(core, out camera);
                var textured = new ParticleEmitter(2, system);
                textured.Properties.Texture = EngineFixture.Solid(core.GraphicsDevice, Color.Red);
                var emitter = new ParticleEmitter(6, system);
                foreach (var properties in new[] { textured.Properties, emitter.Properties })
                {
                    properties.MinLinearVelocity = properties.MaxLinearVelocity = properties.Gravity = Vector3.Zero;
                    properties.TimeToDefaultColor = 0;
                }
                // At 0.1 s a frame and a MaxTime of 0.25, a particle is alive after its first and
                // second updates and dead after its third, at 0.3 s.
                emitter.Properties.MaxTime = 0.25f;
                textured.EmitParticle(new Vector3(-3, 2, 0), Vector3.Zero);

                // One particle a frame, each living two frames, runs the emitter's ring round.
                var quads = new VertexPositionColorTexture[6 * 4];
                // Twelve emissions into six slots go round the ring twice.
                for (int frame = 0; frame < 12; frame++)
                {
                    emitter.EmitParticle(new Vector3(-4, -2, 0), new Vector3(10, 0, 0));
                    core.GraphicsDevice.Clear(Color.Black);
                    Update(core, 0.1);
                    system.AfterDraw();
                    ((ParticleBasicData)emitter.RenderingTag).VertexBuffer.GetData(quads);
                    for (int i = 0; i < 6; i++)
                        if (emitter.Particles[i] != null)
                            Assert.True(Vector3.Distance(emitter.Particles[i].Position, (quads[i * 4].Position + quads[i * 4 + 2].Position) / 2) < 1e-3f);
                        else // a dead particle's quad is emptied, not drawn on at its last place
                            Assert.All(quads.Skip(i * 4).Take(4), v => Assert.Equal(default(VertexPositionColorTexture), v));
                }

                var pixels = EngineFixture.BackBuffer(core);
                Func<Vector3, Color> at = point =>
                {
                    // Projects a world point with the camera's view and projection and an identity
                    // world matrix. It then indexes the back buffer row by row, Width pixels to a
                    // row.
                    var p = core.GraphicsDevice.Viewport.Project(point, camera.Projection, camera.View, Matrix.Identity);
                    return pixels[(int)p.X + (int)p.Y * EngineFixture.Width];
                };
                // After twelve frames, only the last two emissions are still alive.
                Assert.Equal(2, emitter.ActiveParticles);
                Assert.All(emitter.Particles.Where(p => p != null), p => Assert.True(at(p.Position).B > 200 && at(p.Position).R > 200));
                // The red texture should tint the textured emitter's particle: strong red and
                // little blue, unlike the near-white particles of the untextured emitter.
                Assert.True(at(new Vector3(-3, 2, 0)).R > 200 && at(new Vector3(-3, 2, 0)).B < 60);
            });
        }

        [Fact]
        public void VisualScriptConditionsDriveCounterAndValueNodes()
        {
            fx.WithCore(core =>
            {
                var script = new VisualScript();
                core.ControlManager.AddControl(script);
                var always = new VisualScriptCondition_Always(script);
                var timed = new VisualScriptCondition_Timed(script) { Tick = 100 };
                var counter = new VisualScriptActor_Counter(script);
                counter.Conditions.Add(always);
                counter.Conditions.Add(timed);
                var value = new VisualScriptNode_Value(script);
                Assert.Equal("Value", value.Name);

                // Six 0.06 s updates reach 60, 120, …, 360 ms. The counts fit a Tick of 100 ms
                // being passed on the second, fourth and sixth updates, while the always condition
                // holds throughout.
                var seen = Enumerable.Range(0, 6).Select(i => { Update(core, 0.06); return counter.Count; }).ToArray();
                Assert.Equal(new[] { 0, 1, 1, 2, 2, 3 }, seen);

                timed.Reversal = true;
                Update(core, 0.06);
                Assert.True(timed.Condition);
                Update(core, 0.06);
                Assert.False(timed.Condition);

                // With an always-true Restart condition and the timed condition removed, the next
                // update leaves the count at 0.
                counter.AdditionalConditions["Restart"].Add(always);
                counter.Conditions.Remove(timed);
                Update(core, 0.06);
                Assert.Equal(0, counter.Count);
                value.Value = counter.Value;
                // The value node's Name shows its value as text; it was "Value" before one was
                // set.
                Assert.Equal("5", value.Name);

                // One long frame is counted whole.
                timed.Reversal = false;
                Update(core, 2);
                Assert.True(timed.Condition);
            });
        }

        [Fact]
        public void VisualScriptEditorLinksAConditionToACounterByAMouseDrag()
        {
            fx.WithCore(core =>
            {
                core.IrisRenderManager.Environment.FogColor = Color.White.ToVector3();
                var script = new VisualScript();
                var always = new VisualScriptCondition_Always(script) { Position = new Vector2(50, 50) };
                var counter = new VisualScriptActor_Counter(script) { Position = new Vector2(400, 200) };
                new VisualScriptEditor(script);

                // From the condition's output connector (right edge) to the counter's first input
                // (top left).
                EngineFixture.Pointer(core, new Vector2(165, 75), false);
                EngineFixture.Pointer(core, new Vector2(165, 75), true);
                EngineFixture.Pointer(core, new Vector2(300, 150), true);
                EngineFixture.Pointer(core, new Vector2(405, 215), true);
                EngineFixture.Pointer(core, new Vector2(405, 215), false);

                // Dropping on the first input links the condition into Conditions only. Starting
                // the drag on the connector doesn't move the condition node.
                Assert.Equal(new[] { always }, counter.Conditions);
                Assert.Empty(counter.AdditionalConditions["Restart"]);
                Assert.Equal(new Vector2(50, 50), always.Position);

                var pixels = EngineFixture.BackBuffer(core);
                // Light grey is expected in the counter's body. Black pixels are expected in the
                // band between the nodes, which the drag from (165, 75) to (405, 215) crosses.
                Assert.True(EngineFixture.Count(pixels, new Rectangle(450, 260, 60, 30), c => c == Color.LightGray) > 1000);
                Assert.True(EngineFixture.Count(pixels, new Rectangle(200, 60, 200, 150), c => c == Color.Black) > 100);
            });
        }
    }
}
