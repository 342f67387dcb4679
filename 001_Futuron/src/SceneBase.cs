/*
 * Runs a playable scene. The constructor loads the scene's model data and asks the content manager
 * for the model. The load callback wraps the model in an actor, adds its octree to physics, turns
 * physics back on and starts the scene once. Loaded becomes true through whichever of that
 * callback and LoadContent comes second, or straight from the callback when mesh data exists.
 * Update drives a fixed top-down camera, fog, quest updates and graphics options that are applied
 * only once. Reset restarts the current scene and keeps the player, and EndGame runs Reset and
 * then tears down the scene, the UI and the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nucleus;
using Nucleus.Rendering;
using Nucleus.Physics3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Futuron;
using Futuron.Quest;
using Futuron.Quest.History;
using Futuron.UI.Gameplay;

namespace Futuron
{
    public abstract class SceneBase : BaseControl
    {
        public BoundingBox SceneBounds;
        public GameEnvironment Environment { get; set; }
        public NucleusModel SceneModel { get; set; }
        public NucleusModelData SceneModelData { get; set; }
        public ActorControl SceneActor { get; set; }
        public TransitionMaker TransitionManager;
        public bool OnDemand { get; set; }
        public bool IsCompressed { get; set; }
        protected bool loadedSeth = false;
        private bool introFade = false;
        protected bool calledLoadContent = false;
        /// <summary>
        /// Set by the constructor, so the most recently built scene is the one Reset works on;
        /// EndGame sets it back to null.
        /// </summary>
        public static SceneBase Current { get; set; }
        public GameplayUIs GameplayUIs { get; set; }
        public TargetCamera3D Camera;

        public SceneBase(string sceneFileName, bool onDemand, bool octreeOnDemand, bool isCompressed)
            : base()
        {
            TransitionManager = new TransitionMaker();
            // Physics stays off until LoadedSceneModel has added the scene's octree and turns it
            // back on.
            Core.Instance.PhysicsManager3D.Enabled = false;
            Current = this;
            Core.Instance.PhysicsManager3D.Options.Gravity = new Vector3(0, -90, 0);
            this.OnDemand = onDemand;
            this.IsCompressed = isCompressed;
            NucleusModelReaderWP7.OverrideDecompressed = false;
            Core.Instance.IrisRenderManager.Environment.FogColor = new Microsoft.Xna.Framework.Color(243, 206, 153).ToVector3();
            // A UI is created only when none exists, and the GameplayUIs property stays null
            // otherwise.
            if (GameplayUIs.Current == null)
            {
                GameplayUIs = AddControl<GameplayUIs>(new GameplayUIs());
            }
            Environment = AddControl<GameEnvironment>(new GameEnvironment());
            Camera = new TargetCamera3D();
            Camera.Position = new Vector3(0, 30000, 0);
            Core.Instance.IrisRenderManager.Environment.FogEnabled = true;
            // The model data is read first so the on-demand, octree and compression flags apply to
            // it; the model is then built from that data and handed to LoadedSceneModel.
            SceneModelData = Core.Instance.ContentManager.LoadNucleusModelData(sceneFileName, new NucleusModelLoadOptions(onDemand, octreeOnDemand, isCompressed, false, false));
            Core.Instance.ContentManager.LoadNucleusModel(sceneFileName, SceneModelData, new SetObject2(LoadedSceneModel), null);
            Core.Instance.DebugManager.AddDebugString(new GetString(MeshesLoaded));
        }

        /// <summary>
        /// Reset runs first because it reads Current and Player.Current, and both are cleared
        /// further down.
        /// </summary>
        public void EndGame()
        {
            Reset();
            // The sand dust's draw goes with the scene, or the next game's scene adds a second one.
            Core.Instance.IrisRenderManager.RenderAction.AfterRenderActions.Remove(Environment.SandMaker.AfterDraw);
            // These counters are static, so they go back to zero before the next scene counts its
            // own nodes and meshes.
            OCTree.GeneralCurrentNodes = 0;
            OCTree.GeneralTotalNodes = 0;
            NucleusModelData.GeneralCurrentMeshes = 0;
            NucleusModelData.GeneralTotalMeshes = 0;
            Core.Instance.CameraManager.Camera3D = null;
            if (Core.Instance.ControlManager.Controls.ContainsKey("Menu"))
            {
                Core.Instance.ControlManager.Controls.Remove("Menu");
            }
            if (GameplayUIs.Current != null)
            {
                GameplayUIs.Current.Dispose();
                GameplayUIs.Current = null;
            }
            if (Player.Current != null)
            {
                // Reset kept the player's character registered; it goes with the player, so the
                // next game's player gets its preset ID again.
                CharacterManager.Infos.Remove(Player.Current.Character.ID);
                Player.Current.Dispose();
                Player.Current = null;
            }
            if (ParentControl != null)
            {
                Core.Instance.ControlManager.RemoveControl(ParentControl.ParentControl);
                ParentControl.ParentControl.Dispose();
            }
            Dispose();
            Current = null;
            // Physics objects are cleared last, after the player and the scene have been disposed.
            Core.Instance.PhysicsManager3D.ObjectManager.Objects.Clear();
        }

        private string MeshesLoaded()
        {
            return "Not Loaded: " + Core.Instance.IrisRenderManager.MeshesNotLoaded;
        }

        /// <summary>
        /// Receives the loaded model, puts it in the scene as an actor and registers its octree
        /// with physics before physics is turned back on.
        /// </summary>
        protected virtual void LoadedSceneModel(object ob, object state)
        {
            SceneModel = (NucleusModel)ob;
            SceneModel.OnLoadedOnDemandMesh += new SetIntNucleusModelMesh(SceneModel_OnLoadedOnDemandMesh);
            SceneActor = new ActorControl();
            SceneActor.Model = SceneModel;
            AddControl<ActorControl>(SceneActor);
            Core.Instance.PhysicsManager3D.AddObject(SceneModel.OCTree);
            loadedSeth = true;
            // If LoadContent has not run yet and there is no mesh data, Loaded stays false here
            // and LoadContent sets it later when it sees loadedSeth.
            if(this.calledLoadContent ||  SceneModelData.MeshData.Count > 0)
                Loaded = true;
            Core.Instance.PhysicsManager3D.Enabled = true;
            // Started keeps StartScene to a single call from this callback; Reset calls it again
            // on its own.
            if (Started == false)
            {
                StartScene();
            }
        }

        public bool Started { get; set; }
        /// <summary>
        /// Reset also calls this to put the characters back after removing them, so an override
        /// must add them again on every call.
        /// </summary>
        public virtual void StartScene()
        {
            Started = true;
        }

        protected virtual void SceneModel_OnLoadedOnDemandMesh(int index, NucleusModelMesh mesh)
        {
            
        }

        /// <summary>
        /// Loads every child control that is not loaded yet; Loaded becomes true here only when the
        /// model callback has already run, and calledLoadContent lets the callback set it
        /// otherwise.
        /// </summary>
        public override void LoadContent()
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                var control = Controls.Values.ElementAt(i);
                if (control.Loaded == false)
                    control.LoadContent();
            }
            if (loadedSeth)
                Loaded = true;
            calledLoadContent = true;
        }

        public override void Update()
        {
            if (Enabled == true)
            {
                // The fade-in starts once, on the first enabled update.
                if (introFade == false)
                {
                    TransitionManager.BeginFadeIn(500);
                    introFade = true;
                }
                
                // The camera looks straight down the Y axis, so Vector3.Up would be parallel to
                // the view direction and CreateLookAt could not build a view from it; Forward
                // serves as up instead.
                Camera.Up = Vector3.Forward;
                Camera.Position = new Vector3(2500, 35000, 1500);
                Camera.Target = new Vector3(2500, 0, 1500);
                // A 1 by 1 view at near distance 1 gives a square aspect and a field of view of
                // about 53 degrees (2 × atan 0.5).
                Camera.Projection = Matrix.CreatePerspective(1, 1, 1, Camera.FarPlane);
                Camera.View = Matrix.CreateLookAt(Camera.Position, Camera.Target, Camera.Up);
                QuestBankManager.Update();
                base.Update();
                // Fog ends at the far plane of the camera manager's active camera, which need not
                // be this scene's Camera.
                Core.Instance.IrisRenderManager.Environment.FogEnd = Core.Instance.CameraManager.Camera3D.FarPlane;
                Core.Instance.IrisRenderManager.Environment.FogStart = 2000;
                // Options are read from the save and applied on the first enabled update of this
                // scene only, so later option changes wait for a new scene instance.
                if (!optionsApplied)
                {
                    optionsApplied = true;
                    if (Player.Save.Options.LowResolution)
                    {
                        // Low resolution sets the back buffer to 400 × 240, while the 2D renderer
                        // keeps an 800 × 480 layout, which is twice the back buffer in each
                        // dimension.
                        int resX = 400;
                        int resY = 240;
                        GraphicsDeviceManager g = (GraphicsDeviceManager)Core.Instance.Graphics;
                        g.PreferredBackBufferWidth = resX;
                        g.PreferredBackBufferHeight = resY;
                        g.ApplyChanges();
                        Core.Instance.RenderManager2D.ApplyCustomResolution(800, 480, false);
                    }
                    if (Player.Save.Options.AdvancedGraphics)
                    {
                        RenderingOptions options = new RenderingOptions();
                        options.EffectQuality = RenderingQuality.High;
                        Core.Instance.IrisRenderManager.ApplyOptions(options);
                    }
                    else
                    {
                        RenderingOptions options = new RenderingOptions();
                        options.EffectQuality = RenderingQuality.Low;
                        Core.Instance.IrisRenderManager.ApplyOptions(options);
                    }
                }
                QuestManager.Singleton.Update();
            }
        }

        bool optionsApplied = false;

        /// <summary>
        /// Restarts the current scene in place. Current must be set, because its controls are read
        /// before any null check. The player, the player's character and the player's physics
        /// sphere survive, and the rest is removed and rebuilt through StartScene and the quest
        /// data.
        /// </summary>
        public static void Reset()
        {
            DialogueManager.Singleton.Dialogs.Clear();
            // ToArray takes a snapshot, so personages can be removed from Current.Controls while
            // the loop runs.
            var personages = Current.Controls.Values.Where(c => c is Personage).ToArray();
            for (int i = 0; i < personages.Length; i++)
            {
                var personage = personages.ElementAt(i) as Personage;
                if (personage.ParentControl != null)
                {
                    personage.Character.Enabled = personage.Character.Visible = false;
                    personage.ParentControl.RemoveControl(personage);
                    personage.Character.Dispose();
                    personage.Dispose();
                    Navstar.Points.Remove(personage.Point);
                }
            }
            var actors = Current.Controls.Values.Where(c => c is ActorControl).ToArray();
            for (int i = 0; i < actors.Length; i++)
            {
                var actor = actors.ElementAt(i) as ActorControl;
                // Only the Cages actor is removed; NewSethScene.StartScene adds it back when its
                // conditions still hold.
                if (actor.ID == "Cages")
                {
                    Current.RemoveControl(actor);
                    actor.Dispose();
                }
            }
            if (CharacterManager.Infos != null)
            {
                // Every character except the player's is disposed, and then the map is cleared.
                // With a player, the player's entry is the only one added back.
                for (int i = 0; i < CharacterManager.Infos.Count; i++)
                {
                    if (Player.Current == null || !object.ReferenceEquals(CharacterManager.Infos.ElementAt(i).Value, Player.Current.Character))
                        CharacterManager.Infos.ElementAt(i).Value.Dispose();
                }
                CharacterManager.Infos.Clear();
                if(Player.Current != null)
                    CharacterManager.Infos.Add(Player.Current.Character.ID, Player.Current.Character);
            }
            if (Current != null && Player.Current != null)
            {
                // The old dynamic objects go before StartScene adds the new characters' spheres;
                // the player's sphere stays, as nothing adds it again.
                var objects = Core.Instance.PhysicsManager3D.ObjectManager.Objects.Where(o => o.Value.ObjectType == PhysicObjectType.Dynamic && o.Value != Player.Current.Physics.Sphere);
                int count = objects.Count()-1;
                // Each ElementAt runs the lazy query again over the shrinking collection, so
                // counting down from the last index keeps i within the current count. With 3
                // matches, index 2 is removed, then index 1, then index 0.
                for (int i = count; i >= 0; i--)
                {
                    Core.Instance.PhysicsManager3D.ObjectManager.Objects.Remove(objects.ElementAt(i).Key);
                }
                // StartScene comes after the cleanup above, so the new characters go into an
                // emptied scene.
                Current.StartScene();
                QuestBankManager.ActiveQuests.Clear();
                // The quests' triggers go with them, or each restart of a quest would add its
                // trigger once more.
                var triggers = Core.Instance.PhysicsManager3D.ObjectManager.Objects.Values.Where(o => o.ObjectType == PhysicObjectType.Trigger).ToArray();
                for (int i = 0; i < triggers.Length; i++)
                    Core.Instance.PhysicsManager3D.RemoveObject(triggers[i]);
                // Quest data is reloaded only after the active quests and their triggers are gone.
                QuestBankManager.LoadData();
                Core.Instance.EventManager.Clear();
                GameplayUIs.Current.DialogBox.TextList.Clear();
                GameplayUIs.Current.DialogBox.Visible = GameplayUIs.Current.DialogBox.Enabled = false;
                GameplayUIs.Current.DialogBoxResponse.ResponseList.Clear();
                GameplayUIs.Current.DialogBoxResponse.Visible = GameplayUIs.Current.DialogBoxResponse.Enabled = false;
                // This leaves the player's Quests empty, and NewSethScene.Update takes that as the
                // cue to reload the save.
                Player.Current.Quests.Clear();
                Player.Current.Character.IsDead = false;
                Player.Current.CanMove = true;
                Player.Current.OnCutScene = false;
                Player.Current.Input.Enabled = true;
                Player.Current.Physics.Enabled = true;
                // The active camera goes back to the player's, which is enabled again.
                Core.Instance.CameraManager.Camera3D = Player.Current.Camera;
                Player.Current.Camera.Enabled = true;
            }
        }
    }
}
