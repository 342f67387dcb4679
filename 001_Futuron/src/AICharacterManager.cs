/*
 * Drives one AI-controlled character each frame. AICharacterManager owns an AICharacterBrain and
 * an AICharacterPhysics, and each is built with a reference back to this manager. Update first
 * runs any pending track-completion callbacks, then the brain's decision step, then the physics
 * step, and returns the position that step produces. Tracking state is shared through
 * IsTrackTarget and TrackTargetConclued.
 */
using System;
using Nucleus;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Nucleus.Physics3D.Internal;
using Nucleus.Physics3D;
using System.Collections.Generic;

namespace Futuron
{
    public class AICharacterManager : IDisposable
    {
        #region Fields
        public CollisionSphere Sphere;
        private bool isTrackTarget;
        #endregion

        #region Properties
        public Character Character { get; protected set; }
        public Character CharacterTarget { get; set; }
        public float TargetDistance { get; set; }
        public BoundingSphere TrackTarget { get; set; }

        public bool IgnoreCollision { get; set; }

        public bool IsTrackTarget
        {
            get
            {
                return isTrackTarget;
            }
            set
            {
                isTrackTarget = value;
                // Switching tracking on or off resets TrackTargetConclued, so the callbacks wait
                // for a new completion.
                TrackTargetConclued = false;
            }
        }

        public bool TrackTargetConclued { get; set; }

        public float MaxDistance { get; set; }
        /// <summary>
        /// Update runs these callbacks once TrackTargetConclued is true, then empties the list.
        /// </summary>
        public List<Action<AICharacterManager>> TrackConcluedEvent { get; set; }

        public AICharacterPhysics CharacterPhysics { get; set; }
        public AICharacterBrain CharacterBrain { get; protected set; }
        #endregion

        #region Ctor
        public AICharacterManager(Character character, float frustumDistance)
        {
            TrackConcluedEvent = new List<Action<AICharacterManager>>();
            this.Character = character;
            this.CharacterBrain = new AICharacterBrain(this, frustumDistance);
            this.CharacterPhysics = new AICharacterPhysics(this);
        }
        #endregion

        #region Methods
        public Vector3 Update()
        {
            // Verificar trackeamento de consequência
            if (TrackTargetConclued && TrackConcluedEvent.Count > 0)
            {
                // The loop reads Count on each pass, so a callback added by another callback
                // during this loop also runs before Clear.
                for (int i = 0; i < TrackConcluedEvent.Count; i++)
                {
                    TrackConcluedEvent[i](this);                  
                }

                // TrackTargetConclued stays true, so clearing the list is what stops the callbacks
                // from firing again on later frames.
                TrackConcluedEvent.Clear();
            }

            // Lógica de decisão AI
            CharacterBrain.Update();

            // Atualise física de movimento basíco
            // Returns the next position computed by physics; the caller applies it.
            return CharacterPhysics.Update();
        }

        public void Dispose()
        {
            // Only the physics part is disposed here.
            this.CharacterPhysics.Dispose();
        }
        #endregion
    }
}
