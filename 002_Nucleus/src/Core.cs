/*
 * Central engine object that owns one instance of each engine manager and exposes itself through
 * the static Instance, which is set only when initialization runs. A constructor picks either a
 * graphics device or an IO-only mode. Initialize builds the managers, puts the non-null ones into
 * Managers in a fixed order and registers a few of them as default controls. Each frame, Update
 * and Draw forward to the control, debug, thread and physics managers while timing themselves, and
 * Draw also counts frames per second and runs any pending reset. Dispose tears all of this down
 * and clears Instance so another Core can be built.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Nucleus.Advertising;

using Nucleus.Physics3D;
using Nucleus.Net;
using Nucleus.Physics2D;
using Nucleus.Rendering;

namespace Nucleus
{
    public class Core : IDisposable
    {
        #region Immutable Properties

        public bool Editor { get; protected set; }

        /// <summary>
        /// Assigned in _initialize and cleared in Dispose; every constructor throws while it is
        /// non-null, so a new Core needs the previous one disposed or never initialized.
        /// </summary>
        public static Core Instance { get; protected set; }

        /// <summary>
        /// Created by every constructor before Initialize; if its PhysicsManager3D type is set by
        /// then, _initialize instantiates that type as the 3D physics manager.
        /// </summary>
        public ManagerManager TypeManager { get; protected set; }

        public ErrorManager ErrorManager { get; protected set; }

        public Nucleus.Advertising.AdManager AdManager { get; protected set; }

        public IAudioManager AudioManager { get; protected set; }

        /// <summary>
        /// Filled by _initialize in a fixed order with only non-null managers; Dispose and DoReset
        /// walk it in that order.
        /// </summary>
        public List<IEngineManager> Managers { get; protected set; }

        /// <summary>
        /// Manages serializing and de-serializing objects
        /// </summary>
        public SerializationManager SerializationManager { get; set; }

        /// <summary>
        /// Manages collision and physics
        /// </summary>
        public IPhysicsManager3D PhysicsManager3D { get; set; }

        /// <summary>
        /// Manages animations such as Actions
        /// </summary>
        public IAnimationManager AnimationManager { get; set; }

        /// <summary>
        /// Manages the camera (views)
        /// </summary>
        public ICameraManager CameraManager { get; set; }

        /// <summary>
        /// Manages and shows the Debug
        /// </summary>
        public IDebugManager DebugManager { get; set; }

        /// <summary>
        /// Manages the Console
        /// </summary>
        public IConsoleManager Console { get; set; }

        /// <summary>
        /// Manages the Network
        /// </summary>
        public INetworkManager NetworkManager { get; set; }

        /// <summary>
        /// Manages the Language
        /// </summary>
        public ILanguageManager LanguageManager { get; set; }

        /// <summary>
        /// A manager for to provide localized text for the Active Language.
        /// </summary>
        public LocalizationManager LocalizationManager { get; set; }

        /// <summary>
        /// Manages the time and measurements in time
        /// </summary>
        public ITimeManager TimeManager { get; set; }

        /// <summary>
        /// Manages Controls
        /// </summary>
        public IControlManager ControlManager { get; set; }

        /// <summary>
        /// Manages and simplifies the input
        /// interaction with the user
        /// </summary>
        public IInputManager InputManager { get; set; }

        /// <summary>
        /// Manages the editors like the map editor
        /// </summary>
        public IEditorManager EditorManager { get; set; }

        /// <summary>
        /// Manages all resources of the game/engine
        /// </summary>
        public IResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Renders all things such as 2D rectangles
        /// </summary>
        public IRenderManager2D RenderManager2D { get; set; }

        /// <summary>
        /// Renders all things such as 3D Models
        /// </summary>
        public IRenderManager3D RenderManager3D { get; set; }

        /// <summary>
        /// Set only by InitializeIris for a rendering type other than None, and then also used as
        /// RenderManager3D.
        /// </summary>
        public IIrisRenderManager IrisRenderManager { get; protected set; }

        /// <summary>
        /// Manages Physics of 2D Objects
        /// </summary>
        public IPhysicsManager2D PhysicsManager2D { get; set; }

        /// <summary>
        /// Updates all permanent objects
        /// </summary>
        public IUpdateManager UpdateManager { get; set; }

        /// <summary>
        /// A reference to the used XNAGame object
        /// </summary>
        public Game Game { get; set; }

        /// <summary>
        /// The main graphics device used for this game
        /// </summary>
        public GraphicsDevice GraphicsDevice { get; protected set; }

        /// <summary>
        /// The used service provider by the Engine
        /// </summary>
        public IServiceProvider ServiceProvider { get; protected set; }

        /// <summary>
        /// Null in IO-only mode; DoReset may dispose it and put a new one in its place.
        /// </summary>
        public NContentManager ContentManager { get; protected set; }

        public IGraphicsDeviceService Graphics { get; set; }

        public ThreadManager ThreadManager { get; set; }

        public StereoscopicManager StereoscopicManager { get; set; }
        #endregion

        public EventManager EventManager { get; set; }

        /// <summary>
        /// Read from the Guide trial flag during initialization, or forced on by SimulateTrial.
        /// </summary>
        public bool RunningTrial { get; protected set; }

        /// <summary>
        /// Stays None for the parameterless and single-argument constructors, which leaves Iris
        /// rendering off.
        /// </summary>
        protected RenderingType renderingType;

        public bool Initialized { get; protected set; }

        /// <summary>
        /// True only for the parameterless constructor; it makes _initialize skip the content,
        /// input, debug, 2D rendering, physics and stereoscopic managers, and skips the default
        /// control registration.
        /// </summary>
        protected bool initializeOnlyIO = false;

        /// <summary>
        /// Marks this core as a trial and turns on trial simulation in the XNA Guide.
        /// </summary>
        public virtual void SimulateTrial()
        {
            RunningTrial = true;
            Guide.SimulateTrialMode = true;
        }

        public virtual void InitializeEditor()
        {
            Editor = true;
        }

        /// <summary>
        /// Both single-argument constructors pass RenderingType.None, so no Iris render manager is
        /// created.
        /// </summary>
        public Core(IGraphicsDeviceService service)
            : this(service, RenderingType.None)
        { }

        public Core(GraphicsDevice device)
            : this(device, RenderingType.None)
        {
        }

        /// <summary>
        /// Decides whether DoReset disposes and recreates the content manager; each Reset overload
        /// overwrites it.
        /// </summary>
        private bool cleanContent = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public Core()
        {
            // Instance is only set once a core is initialized, so this rejects a new core while an
            // initialized one has not been disposed.
            if (Instance != null)
            {
                throw new Exception("The Engine was not developed to work with Multiple Instances");

            }
            // Graphics, GraphicsDevice and ServiceProvider stay null on this path.
            initializeOnlyIO = true;
            TypeManager = new ManagerManager();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="service">The graphic device service for rendering</param>
        public Core(IGraphicsDeviceService service, RenderingType renderingType)
        {
            if (Instance != null)
            {
                throw new Exception("The Engine was not developed to work with Multiple Instances");
            }
            TypeManager = new ManagerManager();
            this.renderingType = renderingType;

            Graphics = service;
            // The service must be non-null, and its device is read once here rather than on each
            // use.
            GraphicsDevice = service.GraphicsDevice;

            ServiceProvider = new ServiceProvider(Graphics);
        }

        public Core(GraphicsDevice device, RenderingType renderingType)
        {
            if (Instance != null)
            {
                throw new Exception("The Engine was not developed to work with Multiple Instances");
            }
            TypeManager = new ManagerManager();
            this.renderingType = renderingType;

            // Wraps the bare device so Graphics and ServiceProvider are non-null on both graphics
            // paths.
            Graphics = new NucleusGraphicsDeviceService(device);
            GraphicsDevice = device;

            ServiceProvider = new ServiceProvider(Graphics);
        }

        protected void SetGame(Game game)
        {
            Game = game;            
        }

        /// <summary>
        /// Does nothing when no Game was given through Initialize(Game).
        /// </summary>
        public void Exit()
        {
            if (Game != null)
            {
                Game.Exit();
            }
        }

        /// <summary>
        /// None leaves RenderManager3D as it is; Software picks the software manager, while Basic
        /// and any other value pick the basic one.
        /// </summary>
        protected void InitializeIris(RenderingType type)
        {
            if (type == RenderingType.None)
            {
                return;
            }
            switch (type)
            {
                case RenderingType.Basic:
                    IrisRenderManager = new IrisRenderManagerBasic();
                    break;
                case RenderingType.Software:
                    IrisRenderManager = new IrisRenderManagerSoftware();
                    break;
                default:
                    IrisRenderManager = new IrisRenderManagerBasic();
                    break;
            }
            // Replaces any RenderManager3D assigned before Initialize.
            RenderManager3D = IrisRenderManager;
        }

        /// <summary>
        /// Initializes the Engine
        /// </summary>
        /// <param name="game"></param>
        public void Initialize(Game game)
        {
            // The game is stored before the managers are built; Initialize() without a game leaves
            // Game null, so Exit then does nothing.
            SetGame(game);
            _initialize();            
        }

        public void Initialize()
        {
            _initialize();
        }

        protected void _initialize()
        {
            RunningTrial = Guide.IsTrialMode;

            // Instance is set before any manager is created, so managers built below can reach
            // this core through Core.Instance.
            Instance = this;

            AdManager = new AdManager();

            // AdManager, EventManager, LocalizationManager, LanguageManager, AudioManager,
            // ErrorManager and StereoscopicManager are created but not put into this list, so the
            // Dispose and reset loops do not reach them.
            Managers = new List<IEngineManager>();

            EventManager = new EventManager();

            LocalizationManager = new LocalizationManager();

            ThreadManager = new ThreadManager();

            //Generate all the Managers
            TimeManager = new Nucleus.DefaultTimeManager();
            LanguageManager = new DefaultLanguageManager();
            AudioManager = new AudioManager();

            AnimationManager = new Nucleus.DefaultAnimationManager();
            CameraManager = new DefaultCameraManager();
            ResourceManager = new DefaultResourceManager();

            ErrorManager = new ErrorManager();

            // Everything in this block stays null in IO-only mode, and AddManager below skips the
            // nulls.
            if (!initializeOnlyIO)
            {
                if (TypeManager.PhysicsManager3D != null)
                {
                    // Activator needs a public parameterless constructor, and the cast throws if
                    // the type does not implement IPhysicsManager3D.
                    PhysicsManager3D = (IPhysicsManager3D)Activator.CreateInstance(TypeManager.PhysicsManager3D);                                        
                }

                ContentManager = new NContentManager();
                

                RenderManager2D = new Nucleus.Rendering.DefaultRenderManager2D();
                
                InputManager = new InputManager();
                DebugManager = new DefaultDebugManager();
                PhysicsManager2D = new ClimaxPhysicManager2D();

                StereoscopicManager = new StereoscopicManager();
            }

            // The console, control, update and serialization managers are created in both modes.
            Console = new DefaultConsoleManager();
            
            ControlManager = new DefaultControlManager();
            UpdateManager = new DefaultUpdateManager();
            SerializationManager = new SerializationManager();

            // ThreadManager goes first, so it is disposed and reset before the others.
            AddManager(ThreadManager);

            //Add Managers
            AddManager(PhysicsManager3D);
            AddManager(AnimationManager);
            AddManager(Console);
            AddManager(ControlManager);           
            AddManager(RenderManager2D);
            AddManager(CameraManager);
            // EditorManager is never created here; it is only added if it was assigned before
            // Initialize.
            AddManager(EditorManager);
            AddManager(InputManager);
            AddManager(DebugManager);
            AddManager(TimeManager);
            AddManager(SerializationManager);
            AddManager(PhysicsManager2D);
            AddManager(UpdateManager);
            AddManager(ResourceManager);

            //Initialize the rendering with Iris; if iris is not used, it will not be initialized.
            InitializeIris(renderingType);
            // Added last, and only when Iris was set up or a 3D renderer was assigned beforehand.
            AddManager(RenderManager3D);

            // Runs after the list is complete and relies on ControlManager having been built
            // above.
            RegisterDefaultManagers();

            Initialized = true;            
        }

        /// <summary>
        /// Null managers are dropped, so optional ones can be passed without checks.
        /// </summary>
        protected void AddManager(IEngineManager manager)
        {
            if (manager != null)
            {
                 Managers.Add(manager);
            }
        }        

        /// <summary>
        /// Also called at the end of each reset, so the default controls are registered again after
        /// the managers reset; in IO-only mode nothing is added.
        /// </summary>
        internal void RegisterDefaultManagers()
        {
            //Don't add the managers when only IO is initialized
            if (!initializeOnlyIO)
            {
                ControlManager.AddControl(EventManager);
                ControlManager.AddControl(InputManager);
                ControlManager.AddControl(AnimationManager);

                

                ControlManager.AddControl(AudioManager);
            }
        }

        /// <summary>
        /// Will dispose all its content and managers
        /// </summary>
        public void Dispose()
        {
            // Requires a prior Initialize, since Managers is null before it and the loop below
            // would throw. Content is disposed before the managers.
            if (ContentManager != null)
            {
                ContentManager.Dispose();
            }

            ///Dispose all manager's resources
            for (int i = 0; i < Managers.Count; i++)
            {
                IEngineManager manager = Managers[i];
                if (manager != null)
                {
                    manager.Dispose();
                }
            }

            AdManager = null;
            AnimationManager = null;
            AudioManager = null;
            CameraManager = null;
            Console = null;
            ContentManager = null;
            ControlManager = null;
            DebugManager = null;
            EditorManager = null;
            EventManager = null;
            Game = null;
            GameTime = null;
            Graphics = null;
            GraphicsDevice = null;
            InputManager = null;
            IrisRenderManager = null;
            LanguageManager = null;
            LocalizationManager = null;
            Managers = null;
            PhysicsManager2D = null;
            PhysicsManager3D = null;
            RenderManager2D = null;
            RenderManager3D = null;
            ResourceManager = null;
            SerializationManager = null;
            ServiceProvider = null;
            StereoscopicManager = null;
            ThreadManager = null;
            TimeManager = null;
            TypeManager = null;
            UpdateManager = null;

            // Cleared last, which lets a new Core be constructed.
            Instance = null;
        }

        /// <summary>
        /// Results of TimeManager.EndMeasuring for the most recent Update and Draw.
        /// </summary>
        public float UpdateTime { get; protected set; }
        public float DrawTime { get; protected set; }
        /// <summary>
        /// Number of Draw calls counted in the last window of just over one second.
        /// </summary>
        public float FPS { get; protected set; }
        /// <summary>
        /// Set at the start of each Update and Draw to that frame's GameTime.
        /// </summary>
        public GameTime GameTime { get; protected set; }

        /// <summary>
        /// Shortcut to Updates like the ControlManager.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            GameTime = gameTime;

            // TimeManager is created in both modes, so Update needs Initialize to have run.
            TimeManager.StartMeasuring("Update");
          
            // Order each frame: controls, debug, threads, then 3D and 2D physics; a manager that
            // is null is skipped.
            if (ControlManager != null)
            {
                ControlManager.Update();
            }
            if (DebugManager != null)
            {
                DebugManager.Update();
            }
            if (ThreadManager != null)
            {
                ThreadManager.Update();
            }

            // Physics steps run only when the manager exists and is enabled.
            if (PhysicsManager3D != null && PhysicsManager3D.Enabled)
            {
                PhysicsManager3D.Update();
            }
            if (PhysicsManager2D != null && PhysicsManager2D.Enabled)
            {
                PhysicsManager2D.Update();
            }

            UpdateTime = TimeManager.EndMeasuring("Update");
        }


        /// <summary>
        /// FPS accumulators: milliseconds and Draw calls since the last window ended.
        /// </summary>
        private float elapsed;
        private int calls;

        /// <summary>
        /// Shortcut to Draw like the ControlManager.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            GameTime = gameTime;

            //FPS
            elapsed += gameTime.GetElapsedTotalMilliseconds();
            calls += 1;

            // Once more than 1000 ms have built up, FPS becomes the call count, e.g. 61 draws over
            // 1003 ms give 61; the surplus 3 ms are dropped when elapsed resets to 0.
            if (elapsed > 1000f)
            {
                FPS = calls;
                calls = 0;
                elapsed = 0;
            }
            
            TimeManager.StartMeasuring("Draw");
            if (ControlManager != null)
            {
                ControlManager.Draw();

            }
            if (DebugManager != null)
            {
                DebugManager.Draw();
            }
            DrawTime = TimeManager.EndMeasuring("Draw");

            // A deferred reset runs here, after this frame's drawing has finished.
            if (shouldReset)
            {
                DoReset();
            }
        }

        /// <summary>
        /// Set by every Reset overload and cleared inside DoReset.
        /// </summary>
        private bool shouldReset = false;
        private SetVoid onEndReset;
        /// <summary>
        /// Always cleans content. A later Reset before the next Draw replaces the callback, so only
        /// the last one runs.
        /// </summary>
        public void Reset(SetVoid onEndReset)
        {
            this.onEndReset = onEndReset;
            cleanContent = true;
            shouldReset = true;
        }

        public void Reset(SetVoid onEndReset, bool cleanContent)
        {
            this.onEndReset = onEndReset;
            this.cleanContent = cleanContent;
            shouldReset = true;
        }

        /// <summary>
        /// With rightAway the reset runs now; DoReset clears the flag, so the next Draw does not
        /// repeat it.
        /// </summary>
        public void Reset(SetVoid onEndReset, bool cleanContent, bool rightAway)
        {
            this.onEndReset = onEndReset;
            this.cleanContent = cleanContent;
            shouldReset = true;
            if (rightAway)
            {
                DoReset();
            }
        }

        /// <summary>
        /// Order: each control's EngineReset, clear the flag, swap the content manager, reset every
        /// listed manager, register the default controls again, force a collection, log memory and
        /// call the callback. Memory is logged in MiB, e.g. 52428800 bytes prints 50.
        /// </summary>
        private void DoReset()
        {
            // Console is the engine's console manager property, not System.Console.
            Console.WriteLine("Reseting engine...");

            ///Information for GC Reset
            float start = (float)(GC.GetTotalMemory(false) / (1024f * 1024f));

            ///Reset all controls!
            for (int i = 0; i < ControlManager.Controls.Count; i++)
            {
                // ElementAt walks the dictionary values from the start each time, so this loop is
                // quadratic in the number of controls.
                IControl ctrl = ControlManager.Controls.Values.ElementAt(i);
                ctrl.EngineReset();
            }
            
            shouldReset = false;

            //Clean content
            if (cleanContent && ContentManager != null)
            {
                // Content loaded through the old manager is disposed with it and must be loaded
                // again through the new one rooted at Content.
                ContentManager.Dispose();
                ContentManager = new NContentManager();
                ContentManager.RootDirectory = "Content";
            }

            ///Reset all Managers
            for (int i = 0; i < Managers.Count; i++)
            {
                IEngineManager manager = Managers[i];
                if (manager != null)
                {
                    manager.Reset();
                }
            }

            ///Register again the default
            ///managers and their features
            RegisterDefaultManagers();

            // GetTotalMemory(false) does not collect, so this forced collection is what lets the
            // end figure show memory freed by the reset.
            GC.Collect();

            ///Information for GC Reseted
            float end = (float)(GC.GetTotalMemory(false) / (1024f * 1024f));

            Console.WriteLine("Successfully resetted Engine");
            Console.WriteLine("Start GC: " + start + " End GC: " + end);

            // The callback runs once and is then cleared.
            if (onEndReset != null)
            {
                onEndReset();
            }
            onEndReset = null;
        }
    }
}
