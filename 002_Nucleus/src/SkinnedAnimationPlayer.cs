namespace Nucleus
{
    using Microsoft.Xna.Framework;
    using Nucleus.Skinning;

    /// <summary>
    /// Used for playing animations.
    /// </summary>
    public class SkinnedAnimationPlayer
    {
        #region Variables
        /// <summary>
        /// Gets or sets the actor.
        /// </summary>
        /// <value>
        /// The actor.
        /// </value>
        public ActorControl Actor;

        /// <summary>
        /// Plays backwards or forwards.
        /// </summary>
        public bool Backwards;

        /// <summary>
        /// The time we've been animating (current frame).
        /// </summary>
        protected int time;

        /// <summary>
        /// Indicates whether or not this player is crossfading between two animations.
        /// </summary>
        protected bool isCrossfading = false;

        /// <summary>
        /// The clip we are crossfading to.
        /// </summary>
        protected SkinnedAnimationClip crossfadingToClip = null;

        /// <summary>
        /// The time since we started crossfading.
        /// </summary>
        private float currentCrossfadeMS = 0.0f;

        /// <summary>
        /// The clip that we are animating.
        /// </summary>
        protected SkinnedAnimationClip currentClip = null;

        /// <summary>
        /// The current frame we are animating with.
        /// </summary>
        protected float currentFrame;

        /// <summary>
        /// Called each time we calculate a bone.
        /// </summary>
        public event SetBoneValues OnBoneCalculation;

        /// <summary>
        /// Called each time we calculate a bone.
        /// </summary>
        public event SetBoneMatrix OnBoneCalculated;

        /// <summary>
        /// Called when we finish playing our clip.
        /// </summary>
        public event SetSkinnedAnimationPlayer FinishedPlaying;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the current animation frame.
        /// </summary>
        /// <value>
        /// The current frame.
        /// </value>
        public int CurrentFrame
        {
            get
            {
                return this.time;
            }

            // Setting the frame re-poses every bone right away, so this assignment is what
            // actually moves the actor.
            protected set
            {
                this.time = value;
                this.UpdateAnimation();
            }
        }

        /// <summary>
        /// Plays the animation at a specific <see cref="Speed"/>.
        /// </summary>
        /// <value>
        /// The speed.
        /// </value>
        public float Speed
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets how long a crossfade lasts.
        /// </summary>
        public int CrossfadeTime = 300;

        /// <summary>
        /// Gets the skinned model which contains all the bind poses and
        /// bones to animate.
        /// </summary>
        /// <value>
        /// The skinned model.
        /// </value>
        public ISkinned SkinnedModel
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the current animation clip.
        /// </summary>
        /// <value>
        /// The current animation clip.
        /// </value>
        public SkinnedAnimationClip CurrentAnimationClip
        {
            get
            {
                return this.currentClip;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the player is crossfading between two animations.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is crossfading; otherwise, <c>false</c>.
        /// </value>
        public bool IsCrossfading
        {
            get
            {
                return this.isCrossfading;
            }
        }

        /// <summary>
        /// Gets the clip we are crossfading to our current animation to.
        /// </summary>
        /// <value>
        /// The crossfading clip. When not crossfading, will return null.
        /// </value>
        public SkinnedAnimationClip CrossfadingToClip
        {
            get
            {
                return this.crossfadingToClip;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [playback timer is running].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [playback timer is running]; otherwise, <c>false</c>.
        /// </value>
        public bool Playing
        {
            get;
            set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SkinnedAnimationPlayer"/> class.
        /// </summary>
        /// <param name="actor">The actor.</param>
        /// <param name="model">The model.</param>
        /// <param name="clip">The clip.</param>
        public SkinnedAnimationPlayer(ActorControl actor, ISkinned model, SkinnedAnimationClip clip )
        {
            this.Actor = actor;
            this.Speed = 1.0f;
            this.Playing = true;
            this.SkinnedModel = model;

            // We want to copy the bind poses from our model so that we can modify the bones
            actor.SkinTransforms = new Matrix[SkinnedModel.BindPose.Length];
            // One skin transform per bind-pose bone. UpdateAnimation walks this same length, so
            // the model's bone arrays must be at least this long.
            for (int i = 0; i < actor.SkinTransforms.Length; i++)
            {
                // Deepcopy...
                actor.SkinTransforms[i] = SkinnedModel.BindPose[i];
            }

            // StartClip assigns CurrentFrame = 0, which poses the actor at the clip's first frame
            // before any Update runs.
            this.StartClip( clip );
        }
        #endregion

        #region Functions
        /// <summary>
        /// Starts a new clip.
        /// </summary>
        /// <param name="clip">The clip.</param>
        /// <param name="forceOverride">If we are crossfading, this controls whether or not the crossfade will be overridden.</param>
        public virtual void StartClip( SkinnedAnimationClip clip, bool forceOverride )
        {
            // While a crossfade runs, a plain StartClip is ignored. With forceOverride the clip is
            // replaced and the crossfade ends.
            if ( !this.isCrossfading || forceOverride )
            {
                this.isCrossfading = false;
                this.crossfadingToClip = null;
                this.currentClip = clip;
                // Both the float accumulator and the integer frame are reset. The integer setter
                // re-poses the bones.
                this.currentFrame = 0;
                this.CurrentFrame = 0;

                this.Playing = true;
            }
        }

        /// <summary>
        /// Starts the specified clip.
        /// </summary>
        /// <param name="clip">The clip.</param>
        public virtual void StartClip( SkinnedAnimationClip clip )
        {
            this.StartClip( clip, false );
        }

        /// <summary>
        /// Crossfades between the current animation and another animation.
        /// </summary>
        /// <param name="clip">The clip to crossfade to.</param>
        /// <returns>Will return false when the clip has been ignored for some reason(crossfading, or it is the same clip). Otherwise true.</returns>
        public virtual bool Crossfade( SkinnedAnimationClip clip )
        {
            // First of all, lets make sure we're not crossfading to the same animation,
            // or that the clip we're crossfading to is already the same animation.
            if ( clip != this.currentClip && clip != this.crossfadingToClip )
            {
                if ( !this.isCrossfading )
                {
                    // If we're not crossfading to something yet...
                    if ( this.CrossfadeTime == 0 )
                    {
                        // Just start animating otherwise..
                        this.StartClip( clip );
                        return true;
                    }

                    // Starting a fade does not touch currentClip or its frame. The source clip
                    // keeps advancing while it blends toward the target.
                    this.Playing = true;
                    this.crossfadingToClip = clip;
                    this.isCrossfading = true;
                    this.currentCrossfadeMS = 0.0f;

                    return true;
                }

                // If we're already crossfading, make set the new clip to crossfade to,
                this.Playing = true;
                // Interrupting a fade promotes the old target to source and restarts the timer at
                // zero. The frame counter is not reset, so the promoted clip is sampled at the
                // current frame.
                this.currentClip = this.crossfadingToClip;
                this.crossfadingToClip = clip;
                this.isCrossfading = true;
                this.currentCrossfadeMS = 0.0f;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the animation.
        /// </summary>
        public virtual void Update()
        {
            // With no game time there is no elapsed value, so nothing advances.
            if ( Core.Instance.GameTime == null )
            {
                return;
            }

            if ( !this.Playing )
            {
                return;
            }

            // Frames are elapsed milliseconds scaled by Speed. At Speed 1.0, a 16 ms step adds 16;
            // at 0.5 it adds 8.
            float elapsed = Core.Instance.GameTime.GetElapsedTotalMilliseconds();

            if ( this.Backwards )
            {
                this.currentFrame -= ( elapsed * this.Speed );
            }
            else
            {
                this.currentFrame += ( elapsed * this.Speed );
            }

            if ( this.isCrossfading )
            {
                // The fade ends on the first update after the timer passes CrossfadeTime, and the
                // target then plays from frame 0. With 300 and 16 ms steps, the timer reaches 304
                // after 19 updates and the switch happens on the 20th.
                if ( this.currentCrossfadeMS > (float)this.CrossfadeTime )
                {
                    this.isCrossfading = false;
                    this.currentClip = this.crossfadingToClip;
                    this.crossfadingToClip = null;
                    this.currentCrossfadeMS = 0.0f;
                    this.currentFrame = 0.0f;
                }
                else
                {
                    this.currentCrossfadeMS += elapsed;
                }
            }

            if ( this.Backwards )
            {
                if ( this.currentFrame <= 0 )
                {
                    // FinishedPlaying fires on every wrap, looping or not, before the loop or stop
                    // decision.
                    if ( this.FinishedPlaying != null )
                    {
                        this.FinishedPlaying( this );
                    }

                    if ( this.Loop )
                    {
                        // Keeps the overshoot. With Duration 1000 and frame -30 the result is 970.
                        this.currentFrame = this.currentClip.Duration + this.currentFrame;
                    }
                    else
                    {
                        // Returns before CurrentFrame is set, so the pose stays at the last
                        // computed frame.
                        this.Playing = false;
                        return;
                    }
                }
            }
            else if ( this.currentFrame >= this.currentClip.Duration )
            {
                if ( this.FinishedPlaying != null )
                {
                    this.FinishedPlaying( this );
                }

                if ( this.Loop )
                {
                    // Subtracts whole durations: frame 2150 with Duration 1000 becomes 150. A
                    // frame exactly equal to Duration is left as is. The zero-duration break stops
                    // an endless loop.
                    while ( this.currentFrame > this.currentClip.Duration )
                    {
                        // If we are to loop it, keep subtracting the frame duration until we've looped the animation
                        if ( this.currentClip.Duration == 0 )
                        {
                            break;
                        }

                        this.currentFrame -= this.currentClip.Duration;
                    }
                }
                else
                {
                    this.Playing = false;
                    return;
                }
            }

            // Truncates to whole frames. The setter then recomputes all bones.
            this.CurrentFrame = (int)this.currentFrame;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to animation should loop.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [loop animation]; otherwise, <c>false</c>.
        /// </value>
        public bool Loop
        {
            get;
            set;
        }

        /// <summary>
        /// Updates the animation.
        /// </summary>
        protected virtual void UpdateAnimation()
        {
            // Loop through all our skin transforms and update them.
            for (int i = 0; i < Actor.SkinTransforms.Length; i++)
            {
                // Each bone multiplies by its parent's already-updated entry, so a parent must
                // have a lower index than its children.
                this.UpdateBone( i );
            }

            // Lets loop through all of our skin transforms
            // again and multiply them by their inverses bind pose
            for ( int i = 0; i < Actor.SkinTransforms.Length; i++ )
            {
                // This runs as a separate pass because children read their parent's model-space
                // transform in the first pass. Applying the inverse bind pose there would feed it
                // into the children.
                SkinnedBone bone = this.SkinnedModel.SkinnedBones[i];
                this.Actor.SkinTransforms[i] = bone.InverseBindPose * this.Actor.SkinTransforms[i];
            }
        }

        /// <summary>
        /// Updates the bone at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        protected virtual void UpdateBone( int index )
        {
            // Bones without a track in the clip fall back to the bind pose below.
            if ( this.currentClip.Bones.ContainsKey( index ) )
            {
                // We want to get the bone data from the current
                // animation clip.
                BoneKeyFrameCollection bone = this.currentClip.Bones[index];

                // Before we can animate and calculate the bone's
                // transform, we first need to get the AKeyFrames we want
                // and the BKeyframes.
                Matrix boneMatrix;
                // A bone the target clip has no track for keeps the current clip's motion.
                if ( this.isCrossfading && this.crossfadingToClip.Bones.ContainsKey( index ) )
                {
                    // If we're crossfading, we need to get the KeyKeyFrames
                    // from both animation clips.
                    BoneKeyFrameCollection otherBone = this.crossfadingToClip.Bones[index];
                    this.CrossfadeBetweenFrames( bone, otherBone, out boneMatrix );
                }
                else
                {
                    // Only get the AKeyKeyFrame
                    this.InterpolateBetweenFrames( bone, out boneMatrix );
                }

                // Multiply the boneMatrix by its parent
                if ( index != 0 )
                {
                    // There isn't a need to check for the NULL parent since we've
                    // checked to make sure we're not on the root.
                    boneMatrix = boneMatrix * this.Actor.SkinTransforms[bone.Bone.ParentBone];
                }

                // Set the skin transform to the matrix
                this.Actor.SkinTransforms[index] = boneMatrix;
            }
            else
            {
                // We're not adjusting this bone, the clip doesn't have a keyframe for it;
                // set it to identity when the bone is the root
                if ( index == 0 )
                {
                    // An untracked root gets identity, not its bind pose.
                    this.Actor.SkinTransforms[index] = Matrix.Identity;
                }
                else
                {
                    // Just set it to the default bind pose & its parent
                    SkinnedBone bone = this.SkinnedModel.SkinnedBones[index];
                    // Same local-times-parent order as the animated branch, with the bind pose as
                    // the local transform.
                    this.Actor.SkinTransforms[index] = this.SkinnedModel.BindPose[index] * this.Actor.SkinTransforms[bone.ParentBone];
                }
            }
        }

        /// <summary>
        /// Interpolates between frames.
        /// </summary>
        /// <param name="bone">The a bone.</param>
        /// <param name="mat">The mat.</param>
        protected virtual void InterpolateBetweenFrames( BoneKeyFrameCollection bone, out Matrix mat )
        {
            // Get the key frame we're on.
            int index = 0;
            // index receives the position of keyFrameA, which is used to pick the next keyframe.
            Frame_Skinned keyFrameA = bone.FindKeyFrameByTime( this.CurrentFrame, out index );

            // Find the next key frame in our clip.
            int nextIndex = ( index + 1 ) % bone.KeyFrames.Length;
            Frame_Skinned keyFrameB = bone.KeyFrames[nextIndex];

            // Calculate the time diffrence
            int time;
            // The last key's interval runs to the end of the clip. With Duration 1000 and the last
            // key at 900, the interval is 100, and the modulo above makes it blend toward the
            // first key.
            if ( index == bone.KeyFrames.Length - 1 )
            {
                // We're on the last frame, our next keyframe will be the end of our clip,
                // so get that difference.
                time = this.currentClip.Duration - keyFrameA.Frame;
            }
            else
            {
                time = keyFrameB.Frame - keyFrameA.Frame;
            }

            Quaternion orientation;
            Vector3 position;
            Vector3 scale;

            // If we have time left in our frame...
            if ( time > 0 )
            {
                // With keys at 100 and 200 and frame 150, delta is 50 and percent is 0.5.
                var delta = this.CurrentFrame - keyFrameA.Frame; // the time between keyframeA and now.
                float percent = delta / (float)time; //  how much of the interval has passed
                orientation = Quaternion.Lerp( keyFrameA.Orientation, keyFrameB.Orientation, percent );
                position = Vector3.Lerp( keyFrameA.Position, keyFrameB.Position, percent );
                scale = Vector3.Lerp( keyFrameA.Scale, keyFrameB.Scale, percent );
            }
            else
            {
                // The key frame we were currently on has no time left, just go to the next keyframe.
                orientation = keyFrameB.Orientation;
                // A zero or negative interval, such as duplicate key frames or a last key at
                // Duration, snaps to keyFrameB.
                position = keyFrameB.Position;
                scale = keyFrameB.Scale;
            }

            if ( this.OnBoneCalculation != null )
            {
                Vector3? position2 = null;
                Vector3? scale2 = null;
                Quaternion? orientation2 = null;

                // Handlers may fill the ref values. Any left null keep the computed component.
                this.OnBoneCalculation( bone, scale, orientation, position, ref scale2, ref orientation2, ref position2 );

                if (position2.HasValue)
                {
                    position = position2.Value;
                }

                if (scale2.HasValue)
                {
                    scale = scale2.Value;
                }

                if (orientation2.HasValue)
                {
                    orientation = orientation2.Value;
                }
            }

            // Scale, then rotation, then translation, so the translation is not scaled or rotated.
            mat = Matrix.CreateScale( scale ) * Matrix.CreateFromQuaternion( orientation ) * Matrix.CreateTranslation( position );


            if ( this.OnBoneCalculated != null )
            {
                Matrix? mat2 = null;
                // Final hook: a non-null result replaces the whole local matrix.
                this.OnBoneCalculated( this.currentClip, keyFrameA, bone, mat, ref mat2 );

                if (mat2.HasValue)
                {
                    mat = mat2.Value;
                }
            }
        }

        /// <summary>
        /// Crossfades the between frames.
        /// </summary>
        /// <param name="bone">The bone.</param>
        /// <param name="crossBone">The cross bone.</param>
        /// <param name="mat">The mat.</param>
        protected virtual void CrossfadeBetweenFrames( BoneKeyFrameCollection bone, BoneKeyFrameCollection crossBone, out Matrix mat )
        {
            // Find our keyframes: the current one and the first one of the clip we fade to
            Frame_Skinned keyFrameA = bone.FindKeyFrameByTime( this.CurrentFrame );
            // The target always blends toward its first keyframe, because it plays from frame 0
            // once the fade ends.
            Frame_Skinned keyFrameB = crossBone.FindKeyFrameByTime( 0 );
            // For example, 150 ms into a 300 ms fade gives 0.5. On the last update before the
            // switch the timer can exceed CrossfadeTime, giving a value just above 1.
            float percent = this.currentCrossfadeMS / (float)this.CrossfadeTime;

            // Crossfade from one bone to the other
            Quaternion orientation = Quaternion.Lerp( keyFrameA.Orientation, keyFrameB.Orientation, percent );
            Vector3 position = Vector3.Lerp( keyFrameA.Position, keyFrameB.Position, percent );
            Vector3 scale = Vector3.Lerp( keyFrameA.Scale, keyFrameB.Scale, percent );

            if ( this.OnBoneCalculation != null )
            {
                Vector3? position2 = null;
                Vector3? scale2 = null;
                Quaternion? orientation2 = null;

                // Same override hook as in interpolation. Values left null keep the blended
                // result.
                this.OnBoneCalculation( bone, scale, orientation, position, ref scale2, ref orientation2, ref position2 );

                if (position2.HasValue)
                {
                    position = position2.Value;
                }

                if (scale2.HasValue)
                {
                    scale = scale2.Value;
                }

                if (orientation2.HasValue)
                {
                    orientation = orientation2.Value;
                }
            }

            mat = Matrix.CreateScale( scale ) * Matrix.CreateFromQuaternion( orientation ) * Matrix.CreateTranslation( position );

            if ( this.OnBoneCalculated != null )
            {
                Matrix? mat2 = null;
                this.OnBoneCalculated( this.currentClip, keyFrameA, bone, mat, ref mat2 );

                if (mat2.HasValue)
                {
                    mat = mat2.Value;
                }
            }
        }
        #endregion
    }
}
