using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Futuron;
using Futuron.Quest;
using Futuron.Quest.History;
using Futuron.Screens;
using Futuron.UI.Gameplay;
using Nucleus;
using Nucleus.Physics3D;
using Nucleus.Physics3D.Internal;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Playing: New game through LoadingScreen into GamePlayScreen / NewSethScene (the town, Otto,
    /// the characters of StartScene, the HUD and the in-game menu), and the faults mended on the way.
    /// </summary>
    [Collection("Engine")]
    public class GamePlayTests
    {
        private readonly EngineFixture fx;

        public GamePlayTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Frames of the engine, each after MonoGame's queued UI-thread work (GPU resources made by
        /// LoadingScreen's loader thread), which the game's loop runs every tick.
        /// </summary>
        private static void Frames(Core core, int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                EngineFixture.RunUIWork();
                EngineFixture.Frame(core, 1 / 24.0);
            }
        }

        private static void Steps(Core core, int count)
        {
            for (int i = 0; i < count; i++) core.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 24.0)));
        }

        private static void Back(Core core)
        {
            EngineFixture.SetKeys(Keys.Escape);
            Frames(core);
            EngineFixture.SetKeys();
            Frames(core);
        }

        /// <summary>
        /// The game's start as FuturonGame, the language choice and the main menu's New game make
        /// it (first run, no save), up to LoadingScreen with GamePlayScreen loading on its thread.
        /// </summary>
        private static LoadingScreen NewGame(Core core)
        {
            Nucleus.UI.UIControl.SetStaticFontPlace<SpriteFont>("fonts\\nFont18");
            core.LanguageManager.DefaultCulture = "pt-br";
            core.LanguageManager.AddCulture("en-us", "language\\en-us\\futuron.nlang");
            core.LanguageManager.AddCulture("pt-br", "language\\pt-br\\futuron.nlang");
            core.LanguageManager.LoadLanguage("en-us");
            // The touch panel reports the screen's size, as the platform sets it (MouseTouchPanel).
            TouchPanel.DisplayWidth = EngineFixture.Width;
            TouchPanel.DisplayHeight = EngineFixture.Height;
            Player.Save = new SaveData();
            CharacterManager.Infos = null;
            Navstar.Points.Clear();
            DialogueManager.Singleton.Instances.Clear();
            QuestBankManager.ActiveQuests.Clear();
            FuturonGame.SoundManager = new FuturonSoundManager();
            core.ContentManager.ExtractNucleusModel(GameRun.Town);
            var loading = new LoadingScreen();
            core.ControlManager.AddControl(loading);
            loading.Load(new MenuEntry("GamePlay", "", typeof(GamePlayScreen), true));
            return loading;
        }

        [Fact]
        public void NewGameReachesTheTownWhereOttoWalksByTheStickToAWallTheCameraAndJulianeFollowAndTheMenuPausesAndLeaves()
        {
            fx.WithCore(core =>
            {
                try
                {
                    var loading = NewGame(core);
                    var started = DateTime.Now;
                    GamePlayScreen screen = null;
                    while (screen == null || !screen.Loaded)
                    {
                        Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(90), "GamePlayScreen did not load");
                        Frames(core);
                        screen = loading.Controls.Values.OfType<GamePlayScreen>().FirstOrDefault();
                    }
                    Frames(core, 2);
                    EngineFixture.Tap(core, new Vector2(700, 420));

                    // The scene: the town's octree, Otto, the 15 characters of StartScene, all with
                    // their spheres in the physics after New game's reset.
                    var scene = SceneBase.Current;
                    Assert.Same(scene, screen.Scene);
                    Assert.True(scene.Enabled && scene.Visible);
                    var physics = core.PhysicsManager3D.ObjectManager.Objects.Values;
                    Assert.Contains(scene.SceneModel.OCTree, physics);
                    var player = Player.Current;
                    Assert.Equal("Otto", player.Character.ID);
                    Assert.Same(core.CameraManager.Camera3D, player.Camera);
                    Assert.Contains(GameplayUIs.Current, scene.Controls.Values);

                    // Ana's dialogue (Juliane's lines) holds Otto until it is answered.
                    var ui = GameplayUIs.Current;
                    int quiet = 0;
                    for (int i = 0; quiet < 300; i++)
                    {
                        Assert.True(i < 3000, "the dialogue did not end");
                        if (ui.DialogBoxResponse.Visible) EngineFixture.Tap(core, new Vector2(90, 80));
                        else if (ui.DialogBox.Visible) EngineFixture.Tap(core, new Vector2(400, 420));
                        else Frames(core);
                        quiet = ui.DialogBox.Visible || ui.DialogBoxResponse.Visible || !player.Input.Enabled ? 0 : quiet + 1;
                    }
                    var ids = new[] { "Afonso", "Ana", "Bia", "Deise", "Ed", "Karen", "Lucas", "Lucio", "Mecanico", "Mide", "Paul", "Pedro", "SacerdoteSamio", "Juliane", "Mecha" };
                    var personages = ids.Select(id => (Personage)scene.Controls[id]).ToList();
                    Assert.All(personages, p => Assert.Contains(p.AIManager.CharacterPhysics.Sphere, physics));
                    Assert.Contains(player.Physics.Sphere, physics);
                    // One sphere a character: none left behind where a character was made.
                    Assert.Equal(personages.Count + 1, physics.OfType<CollisionSphere>().Count());
                    // Every standing character rests on the ground under it.
                    Assert.All(personages.Where(p => p.Character.ID != "Juliane"), p =>
                    {
                        Intersection ground;
                        var at = p.AIManager.CharacterPhysics.Sphere.Position;
                        Assert.True(core.PhysicsManager3D.RayTest(new Ray(at, Vector3.Down), 200, out ground), p.Character.ID);
                        Assert.InRange(ground.Depth, p.Character.CollisionRadius - 5, p.Character.CollisionRadius + 5);
                    });

                    // Juliane follows Otto: she came from 800 away in x and z to her stopping distance.
                    var juliane = personages.Single(p => p.Character.ID == "Juliane");
                    Assert.Same(player.Character, juliane.AIManager.CharacterTarget);
                    Assert.InRange(EngineFixture.Flat(juliane.Character.Position, player.Character.Position), 100, 360);

                    // Stick up: Otto walks away from the camera (-z) until the south wall stops him.
                    var start = player.Physics.Sphere.Position;
                    EngineFixture.Stick(new Vector2(200, 300), new Vector2(200, 240));
                    Frames(core, 150);
                    var stopped = player.Physics.Sphere.Position;
                    Frames(core, 20);
                    Assert.True(start.Z - stopped.Z > 400);
                    Assert.InRange(stopped.Z, 9790 + 50, 9790 + 70);
                    Assert.True(Vector3.Distance(stopped, player.Physics.Sphere.Position) < 1);
                    var camera = player.Camera;
                    Assert.InRange(camera.Position.Z - player.Character.Position.Z, 350, 410);
                    Assert.InRange(camera.Position.X - player.Character.Position.X, -1, 1);
                    Assert.InRange(camera.Position.Y - player.Character.Position.Y, player.Character.Height - 1, player.Character.Height + 1);
                    Assert.InRange(EngineFixture.Flat(juliane.Character.Position, player.Character.Position), 100, 360);
                    EngineFixture.Touch(TouchLocationState.Released, new Vector2(200, 240));
                    Frames(core, 2);

                    // Stick down: toward the camera (+z) to the north wall; the camera's usual
                    // place (400 behind) is beyond that wall, so it stays on Otto's side of it.
                    EngineFixture.Stick(new Vector2(200, 300), new Vector2(200, 360));
                    Frames(core, 150);
                    Assert.InRange(player.Physics.Sphere.Position.Z, 11400 - 70, 11400 - 50);
                    Assert.InRange(camera.Position.Z, player.Character.Position.Z, 11400);
                    Assert.True(camera.Position.Z - player.Character.Position.Z < 100);
                    EngineFixture.Touch(TouchLocationState.Released, new Vector2(200, 360));
                    Frames(core, 2);

                    // Back opens the menu and pauses the scene: Otto no longer walks.
                    var walking = player.Physics.Sphere.Position;
                    EngineFixture.Stick(new Vector2(40, 200), new Vector2(40, 140));
                    Frames(core, 10);
                    Assert.True(Vector3.Distance(walking, player.Physics.Sphere.Position) > 100);
                    Back(core);
                    var menu = MenuControl.Current;
                    Assert.True(menu.Visible);
                    Assert.False(scene.Enabled || scene.Visible);
                    var paused = player.Physics.Sphere.Position;
                    Frames(core, 24);
                    Assert.True(Vector3.Distance(paused, player.Physics.Sphere.Position) < 1);
                    EngineFixture.Touch(TouchLocationState.Released, new Vector2(40, 140));
                    Frames(core, 2);
                    // Resume closes it.
                    EngineFixture.Tap(core, new Vector2(268, 332));
                    Assert.False(menu.Visible);
                    Assert.True(scene.Enabled && scene.Visible);

                    // Back, then Back from the menu (confirmed) returns to the main menu.
                    System.Windows.MessageBox.SetAnswerForTest(System.Windows.MessageBoxResult.OK);
                    Back(core);
                    Assert.True(menu.Visible);
                    Back(core);
                    Frames(core, 2);
                    Assert.Null(SceneBase.Current);
                    Assert.Null(Player.Current);
                    Assert.Contains(core.ControlManager.Controls.Values, c => c is MainMenuScreen);
                    Assert.DoesNotContain(core.ControlManager.Controls.Values, c => c is LoadingScreen);
                }
                finally
                {
                    if (SceneBase.Current != null) SceneBase.Current.EndGame();
                }
            });
        }

        /// <summary>
        /// From the program's start: the scene's GameEnvironment raises sand dust at Otto's feet
        /// while the stick walks him, none while he stands or walks in the Mecha; after the main
        /// menu and a second New game, one stream still (the ended scene's dust is drawn no more).
        /// </summary>
        [Fact]
        public void WalkingRaisesSandDustThatSettlesAndStandingNoneInEachNewGame()
        {
            GameRun.Run(fx, () =>
            {
                var game = GameRun.Menu(fx);
                var afterDraws = Core.Instance.IrisRenderManager.RenderAction.AfterRenderActions;
                for (int run = 0; run < 2; run++)
                {
                    GameRun.NewGame(game);
                    var dust = SceneBase.Current.Environment.SandMaker.Controls.Values.OfType<ParticleEmitter>().Single();
                    Assert.Single(afterDraws, a => a.Target is ParticleSystem);
                    for (int i = 0; i < 24; i++) game.Step();
                    Assert.Equal(0, dust.ActiveParticles);

                    EngineFixture.Stick(new Vector2(200, 300), new Vector2(200, 240));
                    for (int i = 0; i < 24; i++) game.Step();
                    Assert.InRange(dust.ActiveParticles, 2, 5);
                    EngineFixture.Touch(TouchLocationState.Released, new Vector2(200, 240));
                    for (int i = 0; i < 12; i++) game.Step();
                    Assert.Equal(0, dust.ActiveParticles);

                    // In the Mecha, as the giant brawl puts him, Otto walks and raises none: its feet
                    // (bone 100) lie past its skeleton.
                    Player.Change(((Personage)SceneBase.Current.Controls["Mecha"]).Character);
                    var before = Player.Current.Physics.Sphere.Position;
                    EngineFixture.Stick(new Vector2(200, 300), new Vector2(200, 240));
                    for (int i = 0; i < 24; i++) game.Step();
                    EngineFixture.Touch(TouchLocationState.Released, new Vector2(200, 240));
                    Assert.True(EngineFixture.Flat(before, Player.Current.Physics.Sphere.Position) > 100);
                    Assert.Equal(0, dust.ActiveParticles);

                    System.Windows.MessageBox.SetAnswerForTest(System.Windows.MessageBoxResult.OK);
                    game.Back();
                    game.Back();
                }
            });
        }

        /// <summary>
        /// A floor of size x size cells of the given width, its corner at the given place.
        /// </summary>
        private static OCTree Floor(int size, float cell, Vector3 corner)
        {
            Vector3[] positions;
            int[] indices;
            EngineFixture.Grid(size, cell, out positions, out indices);
            return new OCTreeBuilder(40, 4).Build(positions.Select(p => p + corner).ToArray(), indices);
        }

        [Fact]
        public void PhysicsRayTestHitsTheNearestObjectAndContactsAreOnlyThoseOfTheLastStep()
        {
            fx.WithCore(core =>
            {
                // At the town's scale: its gravity, a character's sphere, a ground of 100-unit cells.
                var physics = core.PhysicsManager3D;
                physics.Options.Gravity = new Vector3(0, -90, 0);
                var floor = Floor(20, 100, Vector3.Zero);
                var shelf = Floor(4, 100, new Vector3(0, 200, 0));
                shelf.ID = "Shelf";
                var roof = Floor(2, 100, new Vector3(600, 400, 600));
                roof.ID = "Roof";
                foreach (var o in new IPhysicObject3D[] { shelf, floor, roof }) physics.AddObject(o);

                Intersection hit;
                Assert.True(physics.RayTest(new Ray(new Vector3(150, 500, 150), Vector3.Down), 1000, out hit));
                Assert.Same(shelf, hit.Object);
                Assert.Equal(300, hit.Depth, 2);
                Assert.True(physics.RayTest(new Ray(new Vector3(700, 500, 700), Vector3.Down), 1000, out hit));
                Assert.Same(roof, hit.Object);
                Assert.True(physics.RayTest(new Ray(new Vector3(850, 500, 850), Vector3.Down), 1000, out hit));
                Assert.Same(floor, hit.Object);
                Assert.Equal(new Vector3(850, 0, 850), hit.Position);
                Assert.False(physics.RayTest(new Ray(new Vector3(850, 500, 850), Vector3.Down), 400, out hit));
                Assert.False(physics.RayTest(new Ray(new Vector3(850, 500, 850), Vector3.Up), 10000, out hit));

                // Resting on the floor (the only octree, as in the town), the ball's contacts are
                // those the last step found: a few, all the floor's, however many steps it rests.
                physics.RemoveObject(shelf);
                physics.RemoveObject(roof);
                var ball = new CollisionSphere { Radius = 50, Position = new Vector3(1030, 100, 1060) };
                physics.AddObject(ball);
                Steps(core, 48);
                for (int i = 0; i < 48; i++)
                {
                    Steps(core, 1);
                    Assert.InRange(ball.Position.Y, 49, 51);
                    Assert.InRange(ball.Intersections.Count, 1, 6);
                    Assert.All(ball.Intersections, c => Assert.Equal(Vector3.Up, c.Normal));
                }
                // Lifted off the ground, the ball touches nothing in the next step.
                ball.Position = new Vector3(1030, 1000, 1060);
                Steps(core, 1);
                Assert.Empty(ball.Intersections);
                Assert.Empty(floor.Intersections);
            });
        }

        [Fact]
        public void SpheresFallingOntoAnOCTreeEdgeOrCornerComeToRest()
        {
            fx.WithCore(core =>
            {
                var physics = core.PhysicsManager3D;
                physics.Options.Gravity = new Vector3(0, -90, 0);
                physics.AddObject(Floor(20, 100, Vector3.Zero));
                // On a corner shared by six triangles, on a cell's diagonal, inside a triangle.
                var balls = new[] { new Vector3(1000, 50, 1000), new Vector3(1050, 50, 1050), new Vector3(1020, 50, 1070) }
                    .Select(p => new CollisionSphere { Position = p }).ToList();
                balls.ForEach(physics.AddObject);
                Steps(core, 120);
                Assert.All(balls, b => Assert.InRange(b.Position.Y, 0.99f, 1.1f));
            });
        }

        [Fact]
        public void AFollowerIsPutBehindItsTargetThenRunsToItAndNeverTakesItselfAsTarget()
        {
            fx.WithCore(core =>
            {
                core.LanguageManager.AddCulture("en-us", "language\\en-us\\futuron.nlang");
                core.LanguageManager.LoadLanguage("en-us");
                CharacterManager.Infos = null;
                DialogueManager.Singleton.Instances.Clear();
                var physics = core.PhysicsManager3D;
                physics.Options.Gravity = new Vector3(0, -90, 0);
                physics.AddObject(Floor(40, 100, Vector3.Zero));
                var otto = CharacterManager.MakeCharacters(CharacterActorEnum.Otto);
                otto.Position = new Vector3(1000, 0, 1000);
                // Juliane as SignsQuest sets her up, 800 off in x and z.
                var juliane = new Personage(CharacterActorEnum.Juliane);
                var sphere = juliane.AIManager.CharacterPhysics.Sphere;
                try
                {
                    juliane.AIManager.CharacterBrain.FarPlaneDistance = 50000;
                    juliane.AIManager.TargetDistance = 180;
                    juliane.Character.Position = new Vector3(1800, 0, 1800);
                    sphere.Position = new Vector3(1800, 50, 1800);
                    juliane.AIManager.CharacterTarget = otto;
                    juliane.AIManager.MaxDistance = 730;
                    core.CameraManager.Camera3D = new TargetCamera3D();
                    core.ControlManager.AddControl(juliane);

                    Steps(core, 1);
                    Assert.Same(otto, juliane.AIManager.CharacterTarget);
                    // Farther than MaxDistance: half of it behind the target, on her side.
                    Assert.InRange(EngineFixture.Flat(sphere.Position, otto.Position), 340, 370);
                    Assert.True(sphere.Position.X > otto.Position.X && sphere.Position.Z > otto.Position.Z);

                    // Then she runs up to her stopping distance and stays there.
                    Steps(core, 48);
                    Assert.Same(otto, juliane.AIManager.CharacterTarget);
                    Assert.InRange(EngineFixture.Flat(sphere.Position, otto.Position), 200, 345);
                    Assert.InRange(sphere.Position.Y, 45, 55);
                }
                finally
                {
                    core.ControlManager.Controls.Remove(juliane.ID);
                    juliane.Dispose();
                    CharacterManager.Infos = null;
                }
            });
        }

        private class AddsOnDraw : BaseControl
        {
            public readonly BaseControl Added = new BaseControl();

            public override void Draw()
            {
                if (!Core.Instance.ControlManager.Controls.ContainsKey(Added.ID))
                    Core.Instance.ControlManager.AddControl(Added);
                base.Draw();
            }
        }

        [Fact]
        public void AControlAddedWhileTheControlManagerDrawsJoinsWithoutBreakingTheDraw()
        {
            // As GamePlayScreen adds its menu from LoadingScreen's loader thread.
            fx.WithCore(core =>
            {
                var control = new AddsOnDraw();
                core.ControlManager.AddControl(control);
                core.ControlManager.AddControl(new BaseControl());
                Frames(core);
                Assert.Contains(control.Added, core.ControlManager.Controls.Values);
            });
        }
    }
}
