/*
 * Control that groups particle emitters as child controls. EmitParticle forwards to each child
 * that is a ParticleEmitter, Update runs the renderer after the children, and AfterDraw has the
 * renderer draw each emitter with the current 3D camera. Update and EngineReset call Renderer
 * directly, so it must be set before either runs.
 */
using Microsoft.Xna.Framework;
using System.Linq;

namespace Nucleus
{
    /// <summary>
    /// It's a 3D Particle System, to be used in 3D only!!
    /// </summary>
    public class ParticleSystem : BaseControl
    {
        public IParticleRenderer Renderer;
        public ParticleSystem()
        {
   
        }

        public void AddParticleEmitter(ParticleEmitter emitter)
        {
            AddControl(emitter);
        }

        public override void Update()
        {
            base.Update();
            Renderer.Update();
        }

        /// <summary>
        /// Manually emits particles on all the emitters!
        /// </summary>
        public void EmitParticle(Vector3 startPosition, Vector3 startVelocity)
        {
            for (int i = 0; i < Controls.Values.Count; i++)
            {
                // Children that are not a ParticleEmitter are skipped.
                IControl control = Controls.Values.ElementAt<IControl>(i);
                var emitter = (control as ParticleEmitter);
                if (emitter != null)
                {
                    emitter.EmitParticle(startPosition, startVelocity);
                }
            }
        }

        /// <summary>
        /// Disposes the renderer on engine reset; the field is not replaced here.
        /// </summary>
        public override void EngineReset()
        {
            base.EngineReset();
            Renderer.Dispose();
        }

        public override void Draw()
        {
            base.Draw();
        }


        /// <summary>
        /// Separate from Draw, so a caller must invoke it after drawing. It draws nothing while
        /// there is no 3D camera.
        /// </summary>
        public void AfterDraw()
        {
            if (Core.Instance.CameraManager.Camera3D != null)
            {
                for (int i = 0; i < Controls.Values.Count; i++)
                {
                    IControl control = Controls.Values.ElementAt<IControl>(i);
                    var emitter = (control as ParticleEmitter);
                    if (emitter != null)
                    {
                        Renderer.DrawEmitter((emitter), Core.Instance.CameraManager.Camera3D);
                    }
                }
            }
        }
    }
}
