/*
 * Raises sand particles under the current player's feet while the player walks. The constructor
 * builds a particle system with one emitter, registers its AfterDraw with the render manager and
 * adds it as a child control. Update turns ParticlesPerSecond into an interval and adds up the
 * frame time. At most once per interval, it emits a particle at the lower foot, shifted forward
 * along the character's facing.
 */
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Rendering;

namespace Futuron
{
    public class GameEnvironment :BaseControl
    {
        public ParticleSystem SandMaker;


        /// <summary>
        /// Read on every Update, so a change takes effect on the next frame.
        /// </summary>
        public int ParticlesPerSecond ;

        public float MillisecondsPerParticle;

        float timer;
        public GameEnvironment()
            :base()
        {
            ParticlesPerSecond = 10;
            SandMaker = new ParticleSystem();
            SandMaker.Renderer = new ParticleRendererBasic();

            ParticleEmitter emitSand = new ParticleEmitter(100, SandMaker);
            emitSand.Properties.TexturePlace = "textures\\particles\\sand";
            emitSand.Properties.MinSize = 17.0f;
            emitSand.Properties.MaxSize = 20.0f;
            emitSand.Properties.MaxTime = 0.4f;
            emitSand.Properties.TimeToDefaultColor = 0.01f;
            emitSand.Properties.StartFadeOutTime = 0.15f;

            Core.Instance.IrisRenderManager.RenderAction.AfterRenderActions.Add(SandMaker.AfterDraw);

            
            this.AddControl<ParticleSystem>(SandMaker);
        }

        public override void Update()
        {
            base.Update();
            // For example, 10 particles per second gives 1/10 × 1000 = 100 ms between particles.
            MillisecondsPerParticle = 1.0f/ParticlesPerSecond * 1000;
            // Adds the whole-millisecond part of the frame's elapsed time.
            timer += Core.Instance.GameTime.ElapsedGameTime.Milliseconds;
            if (timer > MillisecondsPerParticle)
            {
                // Reset to zero rather than reduced by the interval, so leftover time is dropped
                // and no more than one particle is emitted per frame.
                timer = 0;
                // A character whose foot bones lie past its skeleton (the Mecha's 100) raises none.
                if (Player.Current.CurrentState.WalkingSpeed > 0.2f && System.Math.Max(Player.Current.Character.LeftFootIndex, Player.Current.Character.RightFootIndex) < Player.Current.Character.SkinTransforms.Length)
                {
                    Matrix rightFoot = Player.Current.Character.SkinTransforms[Player.Current.Character.RightFootIndex];

                    Matrix leftFoot = Player.Current.Character.SkinTransforms[Player.Current.Character.LeftFootIndex];
                    Matrix orientation = Matrix.CreateFromQuaternion(Player.Current.Character.Orientation);
                    Vector3 leftFootAt = leftFoot.Translation;
                    Vector3 rightFootAt = rightFoot.Translation;
                    // Shifts the particle 15 units ahead in the direction the character faces.
                    Vector3 direction = orientation.Forward * 15.0f;

                    // The foot with the lower Y is taken as the one on the ground.
                    if (leftFootAt.Y < rightFootAt.Y)
                        SandMaker.EmitParticle(leftFootAt + Player.Current.Position + direction, Vector3.Zero);
                    else
                        SandMaker.EmitParticle(rightFootAt + Player.Current.Position + direction, Vector3.Zero);
                }
            }
        }
    }

}
