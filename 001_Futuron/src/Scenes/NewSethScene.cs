/*
 * Sets up the New Seth scene. Its model loads fully up front as compressed data, and the player
 * starts as Otto. StartScene fills the scene with the non-player characters and, when the current
 * save holds the Despertar quest, a cages actor. Update creates or reloads the save before the
 * base scene update runs.
 */
using System.Linq;
using Nucleus;
using Nucleus.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Futuron.UI.Gameplay;
using Futuron.Quest;
namespace Futuron.Scenes
{
    public class NewSethScene : SceneBase
    {
        public InputFreeCamera3D Camera;
        Nucleus.Rendering.DirectionalLight light;
        /// <summary>
        /// Neither meshes nor the octree load on demand, so the whole compressed model is read
        /// before the scene starts.
        /// </summary>
        public NewSethScene() : base("models\\newseth2013\\newseth2013", false, false, true)
        {
            ID = "New Seth";
            SceneBounds = new BoundingBox(new Vector3(-19811.24f, -1000, -20000), new Vector3(20000, 5000, 19500));
            QuestBankManager.LoadData();
            Player.Start(CharacterActorEnum.Otto);
        }

        public override void StartScene()
        {
            base.StartScene();
            // Actors are loaded before any Personage is added.
            CharacterManager.LoadActors();
            AddControl<Personage>(new Personage(CharacterActorEnum.Afonso));
            AddControl<Personage>(new Personage(CharacterActorEnum.Ana));
            AddControl<Personage>(new Personage(CharacterActorEnum.Bia));
            AddControl<Personage>(new Personage(CharacterActorEnum.Deise));
            AddControl<Personage>(new Personage(CharacterActorEnum.Ed));
            AddControl<Personage>(new Personage(CharacterActorEnum.Karen));
            AddControl<Personage>(new Personage(CharacterActorEnum.Lucas));
            AddControl<Personage>(new Personage(CharacterActorEnum.Lucio));
            AddControl<Personage>(new Personage(CharacterActorEnum.Mecanic));
            AddControl<Personage>(new Personage(CharacterActorEnum.Mide));
            AddControl<Personage>(new Personage(CharacterActorEnum.Paul));
            AddControl<Personage>(new Personage(CharacterActorEnum.Pedro));
            AddControl<Personage>(new Personage(CharacterActorEnum.SacerdoteSamio));
            // With sets the far plane distance of Juliane's brain to 50000 on the control after it
            // is added.
            AddControl<Personage>(new Personage(CharacterActorEnum.Juliane))
                .With(p => p.AIManager.CharacterBrain.FarPlaneDistance = 50000);
            AddControl<Personage>(new Personage(CharacterActorEnum.Mecha));
            // The ID check keeps at most one Cages actor, and without a current save no cages are
            // added. Reset removes the actor before it calls StartScene, so the actor is rebuilt
            // from the current save.
            if (SceneBase.Current.Controls.ContainsKey("Cages") == false && Player.Save.CurrentSave != null)
            {
                if (Player.Save.CurrentSave.QuestData.Quests.Any(q => q.ID == "Despertar"))
                {
                    ActorControl a = new ActorControl();
                    a.ID = "Cages";
                    a.ModelPlace = "models\\gaiola\\gaiolas.nm";
                    a.Position = new Vector3(4795, 255, 11306);
                    a.Scale = Vector3.One * 0.4f;
                    AddControl<ActorControl>(a);
                }
            }
        }

        /// <summary>
        /// This runs before base.Update and so ahead of its Enabled check. With no saves at all, a
        /// new game is started and a save is created and loaded. With saves but an empty quest
        /// list, as after Reset, the save is loaded again. Scene sounds load in both cases.
        /// </summary>
        public override void Update()
        {
            if (Player.Save.Saves.Count == 0)
            {
                QuestHelper.StartGame(Player.Current);
                Player.Save.NewSave();
                Player.Save.LoadSave();
                FuturonGame.SoundManager.LoadSceneSounds();
            }
            else if (Player.Current.Quests.Count == 0)
            {
                Player.Save.LoadSave();
                FuturonGame.SoundManager.LoadSceneSounds();
            }
            base.Update();
        }

        protected override void SceneModel_OnLoadedOnDemandMesh(int index, NucleusModelMesh mesh)
        {
        }
        
        public override void LoadContent()
        {
            base.LoadContent();
        }

        private void AfterDraw()
        {
            var drawer = Core.Instance.RenderManager2D.Drawer;
            drawer.Begin();
            drawer.End();
        }

        protected override void LoadedSceneModel(object ob, object state)
        {
            base.LoadedSceneModel(ob, state);
        }
    }
}
