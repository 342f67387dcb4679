/*
 * Checks skeletal animation on the two-bone skeleton from Skeleton. SkinnedAnimationPlayer drives
 * an ActorControl's SkinTransforms, and Anim_Skin writes into a plain matrix array. Step advances
 * the core by some milliseconds and then updates the player. Arm reads where the arm's bind-pose
 * point lands, so each assert turns keyframe values into an expected position. As the asserted
 * frames show, clip frames advance one per millisecond here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Skinning;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class SkinningTests
    {
        private readonly EngineFixture fx;

        public SkinningTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Two bones: a root and an arm one unit above it. "walk" moves the root to x 10 by frame
        /// 500 (and back by the end, 1000); "jump" holds it at z 20.
        /// </summary>
        private static NucleusModel Skeleton(out SkinnedAnimationClip walk, out SkinnedAnimationClip jump)
        {
            var model = new NucleusModel
            {
                Skinned = true,
                SkinnedBones = new List<SkinnedBone> { new SkinnedBone(Matrix.Identity, -1, "root"), new SkinnedBone(Matrix.CreateTranslation(0, -1, 0), 0, "arm") },
                BindPose = new[] { Matrix.Identity, Matrix.CreateTranslation(0, 1, 0) },
            };
            Func<int, Vector3, Frame_Skinned> key = (frame, at) => new Frame_Skinned(frame, at, Vector3.One, Quaternion.Identity);
            Func<Frame_Skinned[], Frame_Skinned[], Dictionary<int, BoneKeyFrameCollection>> tracks = (root, arm) => new Dictionary<int, BoneKeyFrameCollection>
            {
                { 0, new BoneKeyFrameCollection(model.SkinnedBones, 0, root) },
                { 1, new BoneKeyFrameCollection(model.SkinnedBones, 1, arm) },
            };
            var armKeys = new[] { key(0, new Vector3(0, 1, 0)) };
            // The arm's single key keeps it one unit above the root in the root's space, so it
            // follows every root move.
            walk = new SkinnedAnimationClip(1000, tracks(new[] { key(0, Vector3.Zero), key(500, new Vector3(10, 0, 0)) }, armKeys), "walk");
            jump = new SkinnedAnimationClip(1000, tracks(new[] { key(0, new Vector3(0, 0, 20)) }, armKeys), "jump");
            return model;
        }

        private static void Step(Core core, SkinnedAnimationPlayer player, int milliseconds)
        {
            // Only elapsed time is set, and the player is updated after the core has taken the
            // step.
            core.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds)));
            player.Update();
        }

        /// <summary>
        /// Where the arm's bind-pose point (0, 1, 0) is skinned to.
        /// </summary>
        private static Vector3 Arm(ActorControl actor)
        {
            return Vector3.Transform(new Vector3(0, 1, 0), actor.SkinTransforms[1]);
        }

        [Fact]
        public void PlayerInterpolatesKeyframesDownTheBoneHierarchyAndLoops()
        {
            fx.WithCore(core =>
            {
                SkinnedAnimationClip walk, jump;
                var model = Skeleton(out walk, out jump);
                var actor = new ActorControl();
                var player = new SkinnedAnimationPlayer(actor, model, walk) { Loop = true };
                Assert.Equal(new Vector3(0, 1, 0), Arm(actor));

                // At 250 ms the root is halfway from 0 to the 500 key at x 10, so x is 5; the arm
                // adds its (0, 1, 0).
                Step(core, player, 250);
                Assert.Equal(new Vector3(5, 0, 0), actor.SkinTransforms[0].Translation);
                Assert.Equal(new Vector3(5, 1, 0), Arm(actor));
                // Frame 750 is halfway along the return from the 500 key toward the clip's end,
                // which again gives x 5.
                Step(core, player, 500);
                Assert.Equal(new Vector3(5, 1, 0), Arm(actor));
                // 750 + 450 = 1200 wraps past the 1000-frame end to 200, where the root is at 10 ×
                // 200 / 500 = 4.
                Step(core, player, 450);
                Assert.Equal(200, player.CurrentFrame);
                Assert.Equal(new Vector3(4, 1, 0), Arm(actor));

                player.Backwards = true;
                // Going backwards 350 from 200 wraps to 850. Being 150 frames before the end of
                // the return leg gives 10 × 150 / 500 = 3.
                Step(core, player, 350);
                Assert.Equal(850, player.CurrentFrame);
                Assert.Equal(3, Arm(actor).X, 3);

                var finished = 0;
                player.FinishedPlaying += p => finished++;
                player.Backwards = false;
                player.Loop = false;
                // 850 + 200 would pass the end. FinishedPlaying fires once, playing stops, and the
                // frame stays at 850 through later steps.
                Step(core, player, 200);
                Assert.Equal(1, finished);
                Assert.False(player.Playing);
                Step(core, player, 100);
                Assert.Equal(850, player.CurrentFrame);
            });
        }

        [Fact]
        public void CrossfadeBlendsIntoTheNextClipThenPlaysIt()
        {
            fx.WithCore(core =>
            {
                SkinnedAnimationClip walk, jump;
                var model = Skeleton(out walk, out jump);
                var actor = new ActorControl();
                var player = new SkinnedAnimationPlayer(actor, model, walk);
                // A crossfade to the clip that is already playing is refused.
                Assert.False(player.Crossfade(walk));
                Assert.True(player.Crossfade(jump));
                Assert.True(player.IsCrossfading);
                // StartClip during a crossfade leaves the target clip in place.
                player.StartClip(walk);
                Assert.Same(jump, player.CrossfadingToClip);

                Step(core, player, 100);
                // After 100 ms the arm is a third of the way to jump's z of 20, and it is fully
                // there after 300 ms. Walk's contribution stays at x 0 during the fade.
                Assert.Equal(20 / 3f, Arm(actor).Z, 3);
                Assert.Equal(0, Arm(actor).X, 3);
                Step(core, player, 100);
                Step(core, player, 100);
                Assert.Equal(20, Arm(actor).Z, 3);
                Step(core, player, 100);
                Step(core, player, 100);

                Assert.False(player.IsCrossfading);
                Assert.Same(jump, player.CurrentAnimationClip);
                // Once the fade ends, jump plays from frame 0.
                Assert.Equal(0, player.CurrentFrame);
                Assert.Equal(new Vector3(0, 1, 20), Arm(actor));

                // With a CrossfadeTime of 0, the switch happens at once and walk shows its frame
                // 0.
                player.CrossfadeTime = 0;
                Assert.True(player.Crossfade(walk));
                Assert.Same(walk, player.CurrentAnimationClip);
                Assert.Equal(new Vector3(0, 1, 0), Arm(actor));

                player.CrossfadeTime = 300;
                Assert.True(player.Crossfade(jump));
                // Passing true cancels the pending crossfade. Four 100 ms steps then play walk
                // alone to frame 400, with the root at 10 × 400 / 500 = 8.
                player.StartClip(walk, true);
                Assert.False(player.IsCrossfading);
                for (int i = 0; i < 4; i++)
                    Step(core, player, 100);
                Assert.Same(walk, player.CurrentAnimationClip);
                Assert.Equal(new Vector3(8, 1, 0), Arm(actor));

                // Into a clip without the arm's track, the arm keeps the walk's motion.
                var still = new SkinnedAnimationClip(1000, new Dictionary<int, BoneKeyFrameCollection> { { 0, new BoneKeyFrameCollection(model.SkinnedBones, 0, new[] { new Frame_Skinned(0, Vector3.Zero, Vector3.One, Quaternion.Identity) }) } }, "still");
                Assert.True(player.Crossfade(still));
                Step(core, player, 100);
                // The root blends from walk toward still's x of 0, so it lands between them,
                // within 1 to 9.
                Assert.InRange(actor.SkinTransforms[0].Translation.X, 1, 9);
                Assert.Equal(actor.SkinTransforms[0].Translation + new Vector3(0, 1, 0), Arm(actor));
            });
        }

        /// <summary>
        /// An NModel holding the skeleton's bones, as Anim_Skin takes.
        /// </summary>
        private class Skin : NModel
        {
            public Skin(NucleusModel model)
            {
                SkinnedBones = model.SkinnedBones;
                BindPose = model.BindPose;
            }
        }

        [Fact]
        public void SkinAnimationLoopsWithinItsClipAndScalesAboutTheBone()
        {
            SkinnedAnimationClip walk, jump;
            var model = Skeleton(out walk, out jump);
            var transforms = new Matrix[2];
            var anim = new Anim_Skin(transforms, new Skin(model), walk) { StartFrame = 100, Loop = true };
            anim.UpdateLoop(1250);
            // One whole clip wraps away, whatever frame the animation starts on.
            Assert.Equal(250, anim.CurrentFrame);
            // The StartFrame of 100 isn't added on: 1250 wraps to 250, not 350, and at 250 the
            // root is at x 5.
            Assert.Equal(new Vector3(5, 0, 0), transforms[0].Translation);

            var grow = new SkinnedAnimationClip(1000, new Dictionary<int, BoneKeyFrameCollection>
            {
                { 0, new BoneKeyFrameCollection(model.SkinnedBones, 0, new[] { new Frame_Skinned(0, new Vector3(1, 0, 0), new Vector3(2), Quaternion.Identity) }) },
                { 1, walk.Bones[1] },
            }, "grow");
            anim.StartClip(grow);
            anim.UpdateLoop(10);
            // The arm point (0, 1, 0) is undone by its (0, -1, 0) offset to (0, 0, 0) and moved by
            // the arm's key back to (0, 1, 0). The root then scales it by 2 to (0, 2, 0) and
            // shifts it by x 1 to (1, 2, 0), so scale is applied about the bone before its
            // translation.
            Assert.Equal(new Vector3(1, 2, 0), Vector3.Transform(new Vector3(0, 1, 0), transforms[1]));
        }
    }
}
