/*
 * Hosts a gameplay scene and a menu. LoadContent builds both and adds only the scene as a child.
 * Update adds the menu to the engine's controls the first time it runs. The scene is paused and
 * hidden whenever the menu is visible. When the current player's character dies, the save is
 * loaded again.
 */
using System.Linq;
using Futuron.Quest;
using Futuron.Scenes;
using Nucleus;

namespace Futuron.Screens
{
    public class GamePlayScreen : MenuSystem
    {
        public MenuControl Menu { get; set; }
        public SceneBase Scene { get; set; }

        public GamePlayScreen():base()
        {
        }

        public override void LoadContent()
        {
            // LoadContent runs on the loading thread: the menu joins the engine's controls in
            // Update, on the thread that walks them.
            Menu = new MenuControl();
            Scene = new NewSethScene();
            Scene.OnLoaded += Scene_OnLoaded;
            this.AddControl(Scene);

            //Load only new added controls
            for (int i = 0; i < Controls.Count; i++)
            {
                var control = Controls.Values.ElementAt(i);
                if (!control.Loaded) control.LoadContent();
            }

            // A scene that is not on demand counts as loaded at once. An on-demand scene sets
            // Loaded later through its OnLoaded event.
            if(!Scene.OnDemand && !Loaded)
                Scene_OnLoaded();
        }

        private void Scene_OnLoaded()
        {
            Loaded = true;
        }

        public override void Update()
        {
            // This check by ID runs every frame, so the menu is added once and added back if it
            // has been removed.
            if (!Core.Instance.ControlManager.Controls.ContainsKey(Menu.ID))
                Core.Instance.ControlManager.AddControl(Menu);
            base.Update();

            Scene.Enabled = !Menu.Visible;
            Scene.Visible = Scene.Enabled;

            if (Player.Current != null)
            {
                if (Player.Current.Character.IsDead)
                {
                    Player.Save.LoadSave();
                }
            }
        }
    }
}
