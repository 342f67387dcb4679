/*
 * Holds a model-backed scene actor with its transform, visibility, skinning, physics link and
 * audio emitter. The transform setters only mark the world matrix dirty, and Draw rebuilds it from
 * scale, orientation, WorldOffset and translation. When a physics object is attached, Draw
 * rebuilds the matrix every frame from the physics position instead. Assigning World directly
 * turns that rebuild off, except between BeginDeserialization and EndDeserialization. Setting
 * ModelPlace loads the model by file extension, and the Model setter registers the actor's render
 * data, copies the Skinned flag and raises OnModelLoaded; visibility changes are reported to
 * RenderManager3D.
 */
namespace Nucleus
{
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Nucleus.Physics3D;
    using Nucleus.Skinning;
    using Nucleus.UI;
    using System;
    using System.IO;

    /// <summary>
    /// Control holder 3D Model Actor
    /// </summary>
    public class ActorControl : BaseControl, IModelActor, IActor, I3D, IPickedOriented, IPicked, NCustomSerialiable, IDisposable
    {
        private bool calculateWorldMatrix = true;
        private ActorVisibility visiblity;
        private Matrix world;
        /// <summary>
        /// Set by every transform setter and cleared only by the non-physics branch of Draw.
        /// </summary>
        private bool worldDirty;
        private Vector3 rotation;
        private Quaternion orientation;
        private Vector3 scale;
        /// <summary>
        /// Stores Position plus TranslationOffset, which is the value placed in the world matrix.
        /// </summary>
        private Vector3 translation;

        #region IAnimeComponent

        public BaseAnimationTimeLine TimeLine { get; set; }

        #endregion IAnimeComponent 

        public event SetVoid OnModelLoaded;

        /// <summary>
        /// Actor ModelVisibility
        /// </summary>
        [NSerialize]
        public ActorVisibility Visiblity
        {
            get { return visiblity; }
            set
            {
                // Runs before the field changes, so the render manager receives both the old and
                // the new state. On the constructor's first assignment the old state is the enum's
                // default value.
                Core.Instance.RenderManager3D.SwitchStatus(this, this.visiblity, value);

                this.visiblity = value;
            }
        }

        /// <summary>
        /// Bone Animation Transforms
        /// </summary>
        public Matrix[] SkinTransforms { get; set; }

        [NSerialize]
        public bool CalculateWorldMatrix
        {
            get { return calculateWorldMatrix; }
            set { calculateWorldMatrix = value; }
        }

        /// <summary>
        /// Actor World Matrix
        /// </summary>
        [NSerialize]
        public Matrix World
        {
            get { return world; }
            set
            {
                world = value;
                // Outside deserialization, the assigned matrix stays in effect until
                // CalculateWorldMatrix is set back to true. While deserializing, the serialized
                // CalculateWorldMatrix value is kept.
                if (!deserializing)
                    this.CalculateWorldMatrix = false;     
            }
        }

        [NSerialize]
        public Vector3 Rotation
        {
            get { return rotation; }
            set
            {
                this.rotation = value;
                // Orientation is derived from the Euler angles here, but setting Orientation does
                // not update rotation, so Rotation can lag behind it.
                this.orientation = Nucleus.QuaternionUtil.CreateQuaternion(value);
                this.worldDirty = true;
            }
        }

        [NSerialize]
        public Quaternion Orientation
        {
            get { return orientation; }
            set
            {
                this.orientation = value;
                this.worldDirty = true;
            }
        }

        [NSerialize]
        public Vector3 Scale
        {
            get { return scale; }
            set
            {
                this.scale = value;
                this.worldDirty = true;
            }
        }

        [NSerialize]
        public Vector3 Position
        {
            // The world stands at the position plus the offset; Position gives the position alone.
            get { return translation - TranslationOffset; }
            // Example: with offset (0, 1, 0), setting Position to (5, 0, 0) stores (5, 1, 0) and
            // reading returns (5, 0, 0). Changing the offset afterwards shifts what Position reads
            // back, so set the offset first.
            set { translation = value + TranslationOffset; this.worldDirty = true; }
        }

        public Vector3 TranslationOffset { get; set; }

        protected object model;

        /// <summary>
        /// NM model from Nucleus 
        /// </summary>
        public object Model
        {
            get { return model; }
            // The field is assigned before MakeActorData runs. Skinned is copied only from NModel
            // or NucleusModel and is otherwise left as it was; the event fires last.
            set
            {
                model = value;
                Core.Instance.IrisRenderManager.MakeActorData(this);

                if (value is NModel)
                {
                    NModel nm = (NModel)value;
                    this.Skinned = nm.Skinned;
                }
                else if (value is NucleusModel)
                {
                    NucleusModel nm = (NucleusModel)value;
                    this.Skinned = nm.Skinned;
                }

                if (OnModelLoaded != null)
                    OnModelLoaded();
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// NM model from Nucleus 
        /// </summary>
        protected NucleusModel nucleusModel;

        public NucleusModel NucleusModel
        {
            get { return nucleusModel; }
            set
            {
                nucleusModel = value;
                // A null value leaves Skinned unchanged.
                if (value != null)
                    this.Skinned = value.Skinned;
            }
        }

        /// <summary>
        /// Dettermines if the model should be loaded or unloaded on a specified range size, usually this happens when the model has a big amount of verticies
        /// </summary>
        public bool LoadOnDemand { get; set; }

        /// <summary>
        /// On demand range, usually 80% of the control size is taken as the default value to release the model
        /// </summary>
        public float OnDemandSize { get; set; }

        string modelPlace;

        /// <summary>
        /// Model path
        /// </summary>
        [NSerialize]
        public string ModelPlace
        {
            get { return modelPlace; }
            // The path is always stored, but it is loaded at once only when LoadOnDemand is
            // already false, so LoadOnDemand must be set before ModelPlace to defer loading.
            set
            {
                this.modelPlace = value;
                if (!this.LoadOnDemand)
                    LoadModel(value);
            }
        }

        /// <summary>
        /// Only the extension check is lowercased; the path keeps its case when passed to
        /// ContentManager. For .nm, Model is set before NucleusModel, so OnModelLoaded handlers
        /// still see the previous NucleusModel.
        /// </summary>
        protected void LoadModel(string value)
        {
            var extension = value.ToLower();

            var ext = Path.GetExtension(extension);

            if (ext == ".nm")
            {
                ext = null;
                var loadedModel = Core.Instance.ContentManager.Load<NucleusModel>(value);
                this.Model = loadedModel;
                this.NucleusModel = loadedModel;
            }
            else
            {
                this.Model = Core.Instance.ContentManager.Load<NModel>(value);
            }
        }

        public SkinnedAnimationPlayer DefaultPlayer { get; set; }

        /// <summary>
        /// NucleusModel must be non-null. A looping player starts only when the model has skinned
        /// bones, and Draw advances it afterwards.
        /// </summary>
        public void StartDefaultPlayer(SkinnedAnimationClip clip)
        {
            if (this.NucleusModel.SkinnedBones != null)
            {
                this.Skinned = true;
                this.DefaultPlayer = new SkinnedAnimationPlayer(this, this.NucleusModel, clip);
                this.DefaultPlayer.Playing = true;
                this.DefaultPlayer.Loop = true;
            }
        }

        /// <summary>
        /// Verifies if the model has animation
        /// </summary>
        public bool Skinned { get; private set; }

        /// <summary>
        /// Physical object 3D
        /// </summary>
        public IPhysicObject3D PhysicObject { get; set; }

        /// <summary>
        /// Emitter for surround audio effects
        /// </summary>
        public AudioEmitter Emitter { get; set; }

        /// <summary>
        /// Applied after scale and rotation and before the translation, so the offset is not turned
        /// by the actor's orientation.
        /// </summary>
        public Matrix WorldOffset = Matrix.Identity;

        /// <summary>
        /// Setting Visiblity through the property registers the actor with RenderManager3D at
        /// construction. TimeLine is also added as a child control.
        /// </summary>
        public ActorControl()
        {
            this.Visiblity = ActorVisibility.Visible;

            this.worldDirty = true;
            this.scale = Vector3.One;
            this.orientation = Quaternion.Identity;
            this.translation = Vector3.Zero;
            world = Matrix.Identity;

            this.TimeLine = new BaseAnimationTimeLine();
            this.AddControl<BaseAnimationTimeLine>(this.TimeLine);
        }

        bool deserializing;

        /// <summary>
        /// The world matrix is refreshed here rather than in Update. With physics attached it is
        /// rebuilt every frame from PhysicObject.Position, so translation and TranslationOffset are
        /// ignored. The emitter and the default animation are then updated.
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            if (this.PhysicObject == null)
            {
                if (this.CalculateWorldMatrix && this.worldDirty)
                {
                    this.world = Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Orientation) * WorldOffset * Matrix.CreateTranslation(translation);
                    this.worldDirty = false;
                }
            }
            else
            {
                //Physical position updating
                if (this.CalculateWorldMatrix)
                    this.world = Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Orientation) * WorldOffset * Matrix.CreateTranslation(PhysicObject.Position);
            }

            if (this.Emitter != null)
                this.UpdateAudioEmitter();

            if (this.DefaultPlayer != null)
                this.DefaultPlayer.Update();
        }

        /// <summary>
        /// Call this before restoring serialized properties, so an assigned World does not clear
        /// CalculateWorldMatrix; pair it with EndDeserialization.
        /// </summary>
        public void BeginDeserialization()
        {
            deserializing = true;
        }

        public void EndDeserialization()
        {
            deserializing = false;
        }

        /// <summary>
        /// Uses Position without the offset, derives the emitter's up and forward vectors from
        /// Orientation, and copies velocity only when a physics object exists.
        /// </summary>
        protected void UpdateAudioEmitter()
        {
            Emitter.Position = Position;
            var u1 = Vector3.Transform(Vector3.Up, Orientation);
            var u2 = Vector3.Transform(Vector3.Forward, Orientation);
            Emitter.Forward = u2;
            Emitter.Up = u1;
            if (this.PhysicObject != null)
                this.Emitter.Velocity = this.PhysicObject.LinearVelocity;
        }

        /// <summary>
        /// Removes this instance object from renderer
        /// </summary>
        public void RemoveFromRenderer()
        {
            Core.Instance.RenderManager3D.RemoveActor(this);
        }

        /// <summary>
        /// Does the same thing as RemoveFromRenderer; the loaded model itself is left untouched.
        /// </summary>
        public void Dispose()
        {
            Core.Instance.RenderManager3D.RemoveActor(this);
        }

        #region Methods

        /// <summary>
        /// Raises OnModelLoaded again without changing the model.
        /// </summary>
        public void ExecuteOnLoad()
        {
            if (OnModelLoaded != null)
                OnModelLoaded();
        }

        #endregion Methods

        public object PickingTag { get; set; }
    }
}
