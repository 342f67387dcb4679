/*
 * Loads model assets through the core's content manager and checks the results. A scene comes with
 * a collision octree that a physics sphere can land on, and an explicitly set Windows reader
 * builds a model with the options given. A skinned actor's animation changes its skin transforms,
 * and drawing it reaches the screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Physics3D;
using Nucleus.Physics3D.Internal;
using Nucleus.Skinning;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's placeholder models, loaded through NContentManager and the reader it makes.
    /// </summary>
    [Collection("Engine")]
    public class ModelLoadingTests
    {
        private readonly EngineFixture fx;

        public ModelLoadingTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void CompressedSceneLoadsWithItsOctreeAndASphereComesToRestOnIt()
        {
            fx.WithCore(core =>
            {
                var town = core.ContentManager.LoadNucleusModel("models\\newseth2013\\newseth2013", new NucleusModelLoadOptions(false, false, true, true, false));
                Assert.Equal(2, town.Meshes.Length);
                Assert.NotNull(town.OCTree);

                // The scene's octree goes to the 3D physics manager as ground; after 120 frames,
                // the radius-60 sphere dropped from y 3700 must rest with its centre between 3491
                // and 3494.
                core.PhysicsManager3D.AddObject(town.OCTree);
                var ball = new CollisionSphere { Position = new Vector3(-19000, 3700, 10800), Radius = 60 };
                core.PhysicsManager3D.AddObject(ball);
                for (int i = 0; i < 120; i++)
                    EngineFixture.Frame(core);
                Assert.InRange(ball.Position.Y, 3432 + 59, 3432 + 62);

                // The generic Load is given a path with forward slashes and the .nm extension.
                var plain = core.ContentManager.Load<NucleusModel>("models/gaiola/gaiolas.nm");
                Assert.True(plain.Meshes.Length > 0);
            });
        }

        [Fact]
        public void WinReaderBuildsTheModelWithTheOptionsGiven()
        {
            fx.WithCore(core =>
            {
                core.ContentManager.ModelReader = new NucleusModelReaderWin();
                var model = core.ContentManager.LoadNucleusModel("models/gaiola/gaiolas", new NucleusModelLoadOptions(false, false, false, false, true));
                // With .ntex textures asked for, the meshes' own textures are not loaded.
                Assert.All(model.Meshes, m => Assert.Null(m.Material.DiffuseTexture));
            });
        }

        [Fact]
        public void SkinnedNModelLoadsPlaysAClipAndIsDrawn()
        {
            fx.WithCore(core =>
            {
                var camera = new TargetCamera3D { Position = new Vector3(0, 350, 1500), Target = new Vector3(0, 350, 0), FarPlane = 5000 };
                core.CameraManager.Camera3D = camera;
                core.ControlManager.AddControl(camera);
                var otto = new ActorControl { ModelPlace = "models\\otto\\otto" };
                core.ControlManager.AddControl(otto);
                // Right after AddControl, the actor's model is already loaded from ModelPlace and
                // can be cast.
                var model = (NModel)otto.Model;
                Assert.True(model.Skinned);
                Assert.Equal(25, model.AnimationClips.Count);

                // The fifteenth clip in the dictionary's enumeration order is used, set to loop.
                var walk = model.AnimationClips.Values.ElementAt(14);
                var player = new SkinnedAnimationPlayer(otto, model, walk) { Loop = true };
                // ToArray copies the transforms, so the later comparison is not made against the
                // same array.
                var before = otto.SkinTransforms.ToArray();
                // The core update advances elapsed time by a quarter of the clip's Duration, taken
                // here as milliseconds, before the player samples its pose.
                core.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(walk.Duration / 4)));
                player.Update();
                Assert.NotEqual(before, otto.SkinTransforms);

                EngineFixture.Frame(core);
                var pixels = EngineFixture.BackBuffer(core);
                // A pixel near the top-left corner stands for the background; more than 1000
                // differing pixels in the central 100 by 200 area show the model was drawn.
                var background = pixels[5];
                Assert.True(EngineFixture.Count(pixels, new Rectangle(350, 150, 100, 200), c => c != background) > 1000);
            });
        }
    }
}
