using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One MonoGame window and GraphicsDevice (under Xvfb) for every test that needs the engine.
    /// OpenGL belongs to the thread that made the device, so all such work runs on this fixture's
    /// own thread through Run.
    /// </summary>
    public sealed class EngineFixture : IDisposable
    {
        public const int Width = 800, Height = 480;

        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        public Game Game { get; private set; }
        public GraphicsDeviceManager Graphics { get; private set; }

        public EngineFixture()
        {
            var thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.Start();
            Run(() =>
            {
                Game = new Game();
                Graphics = new GraphicsDeviceManager(Game) { PreferredBackBufferWidth = Width, PreferredBackBufferHeight = Height };
                ((IGraphicsDeviceManager)Graphics).CreateDevice();
            });
        }

        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally
                    {
                        System.Windows.MessageBox.SetAnswerForTest(null);
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Runs the action with a fresh Core, made and initialized as the game does, disposed
        /// afterwards so the next test may make its own.
        /// </summary>
        public void WithCore(Action<Core> action, RenderingType type = RenderingType.Basic)
        {
            Run(() =>
            {
                var core = new Core(Graphics, type);
                try
                {
                    core.Initialize(Game);
                    action(core);
                }
                finally
                {
                    Nucleus.UI.UIControl.SetStaticFontPlace<SpriteFont>(null);
                    SetKeys();
                    // Model loads with a callback run on a pool thread (NContentManager.LoadNucleusModel):
                    // let them finish before the content manager is disposed.
                    Settle();
                    if (Core.Instance == core) core.Dispose();
                }
            });
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            work.CompleteAdding();
        }

        /// <summary>
        /// Runs the finalizers of what earlier runs left, from the fixture's thread. MonoGame's GPU
        /// resources finalize through work queued for this thread, so it runs that work meanwhile.
        /// </summary>
        public static void CollectGarbage()
        {
            GC.Collect();
            var finalized = System.Threading.Tasks.Task.Run(GC.WaitForPendingFinalizers);
            while (!finalized.Wait(1)) RunUIWork();
        }

        /// <summary>
        /// Runs the work MonoGame queued for the fixture's thread (GPU resources made elsewhere).
        /// </summary>
        public static void RunUIWork()
        {
            runUIThreadWork.Invoke(null, null);
        }

        /// <summary>
        /// Runs the GPU work of the loads on pool threads until none is left: they hold the content
        /// lock while they wait for it, and the Core must not be disposed under them.
        /// </summary>
        public static void Settle()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            for (int idle = 0; idle < 5 && watch.Elapsed.TotalSeconds < 30; )
            {
                RunUIWork();
                if (ThreadPool.PendingWorkItemCount == 0 && Monitor.TryEnter(contentLock, 10))
                {
                    Monitor.Exit(contentLock);
                    // A load just taken off the queue may not hold the lock yet.
                    Thread.Sleep(5);
                    idle++;
                }
                else
                {
                    idle = 0;
                }
            }
        }

        private static readonly MethodInfo runUIThreadWork = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
            .GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly object contentLock = typeof(NContentManager).GetField("Object", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        private static readonly MethodInfo addTouch = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);
        private static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Feeds MonoGame's TouchPanel as the platform does (see stubs/MouseTouchPanel.cs).
        /// </summary>
        public static void Touch(TouchLocationState state, Vector2 position)
        {
            addTouch.Invoke(null, new object[] { 1, state, position });
        }

        /// <summary>
        /// A finger pressed on the screen and moved, held there (the thumbsticks' drag).
        /// </summary>
        public static void Stick(Vector2 from, Vector2 to)
        {
            Touch(TouchLocationState.Pressed, from);
            Touch(TouchLocationState.Moved, to);
        }

        /// <summary>
        /// The distance between two places on the ground (x and z).
        /// </summary>
        public static float Flat(Vector3 a, Vector3 b)
        {
            return Vector2.Distance(new Vector2(a.X, a.Z), new Vector2(b.X, b.Z));
        }

        /// <summary>
        /// Feeds MonoGame's keyboard as the platform does: the keys held down from now on.
        /// </summary>
        public static void SetKeys(params Keys[] keys)
        {
            setKeys.Invoke(null, new object[] { new List<Keys>(keys) });
        }

        /// <summary>
        /// One engine frame: update then draw, with the given elapsed time.
        /// </summary>
        public static void Frame(Core core, double seconds = 1 / 30.0)
        {
            var time = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
            core.Update(time);
            core.Draw(time);
        }

        /// <summary>
        /// A touch event, then the frames a control needs to see it: the input manager reads the
        /// panel in one update and controls added after it react in the next.
        /// </summary>
        public static void Touched(Core core, TouchLocationState state, Vector2 position)
        {
            Touch(state, position);
            Frame(core);
            Frame(core);
        }

        public static void Tap(Core core, Vector2 position)
        {
            Touched(core, TouchLocationState.Pressed, position);
            Touched(core, TouchLocationState.Released, position);
        }

        /// <summary>
        /// The left mouse button held or not at the position, as the X server sees it (xdotool on
        /// the test's display), then one frame. SDL reads the button anew once the pointer is
        /// warped there, as Mouse.SetPosition does.
        /// </summary>
        public static void Pointer(Core core, Vector2 position, bool down)
        {
            System.Diagnostics.Process.Start("xdotool", down ? "mousedown 1" : "mouseup 1").WaitForExit();
            Mouse.SetPosition((int)position.X, (int)position.Y);
            Frame(core);
        }

        public static Color[] BackBuffer(Core core)
        {
            var pixels = new Color[Width * Height];
            core.GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }

        /// <summary>
        /// How many pixels of the rectangle pass the test.
        /// </summary>
        public static int Count(Color[] pixels, Rectangle r, Func<Color, bool> test)
        {
            r = Rectangle.Intersect(r, new Rectangle(0, 0, Width, Height));
            return Enumerable.Range(r.Top, r.Height).Sum(y => Enumerable.Range(r.Left, r.Width).Count(x => test(pixels[y * Width + x])));
        }

        public static Texture2D Solid(GraphicsDevice device, Color color)
        {
            var texture = new Texture2D(device, 1, 1);
            texture.SetData(new[] { color });
            return texture;
        }

        /// <summary>
        /// An XNA Model of one mesh part holding the triangles (normals up), drawn by a BasicEffect
        /// of the given colour with the default lights.
        /// </summary>
        public static Model MakeModel(GraphicsDevice device, Vector3[] positions, int[] indices, Color color)
        {
            var vertices = new VertexBuffer(device, VertexPositionNormalTexture.VertexDeclaration, positions.Length, BufferUsage.None);
            vertices.SetData(positions.Select(p => new VertexPositionNormalTexture(p, Vector3.Up, Vector2.Zero)).ToArray());
            var indexBuffer = new IndexBuffer(device, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.None);
            indexBuffer.SetData(indices);
            var part = new ModelMeshPart { VertexBuffer = vertices, IndexBuffer = indexBuffer, NumVertices = positions.Length, PrimitiveCount = indices.Length / 3 };
            var mesh = new ModelMesh(device, new List<ModelMeshPart> { part }) { BoundingSphere = BoundingSphere.CreateFromPoints(positions) };
            var effect = new BasicEffect(device) { DiffuseColor = color.ToVector3() };
            effect.EnableDefaultLighting();
            part.Effect = effect;
            var bone = new ModelBone { Index = 0, Transform = Matrix.Identity, ModelTransform = Matrix.Identity };
            bone.AddMesh(mesh);
            mesh.ParentBone = bone;
            return new Model(device, new List<ModelBone> { bone }, new List<ModelMesh> { mesh }) { Root = bone };
        }

        /// <summary>
        /// A flat square grid of size x size cells of the given width on y = 0, two triangles a
        /// cell, wound so their normals face up.
        /// </summary>
        public static void Grid(int size, float cell, out Vector3[] positions, out int[] indices)
        {
            var p = new List<Vector3>();
            var i = new List<int>();
            for (int z = 0; z <= size; z++)
                for (int x = 0; x <= size; x++)
                    p.Add(new Vector3(x * cell, 0, z * cell));
            for (int z = 0; z < size; z++)
                for (int x = 0; x < size; x++)
                {
                    int a = z * (size + 1) + x, b = a + 1, c = a + size + 1, d = c + 1;
                    i.AddRange(new[] { a, b, c, b, d, c });
                }
            positions = p.ToArray();
            indices = i.ToArray();
        }
    }

    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }
}
