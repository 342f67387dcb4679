/*
 * Tests for the engine's Core. Each test runs on the shared EngineFixture's thread, and most get a
 * freshly initialized Core from WithCore, which disposes it afterwards. The tests drive the Core
 * frame by frame through the fixture's Frame, Tap and BackBuffer helpers and then check control
 * input, pixels of the drawn back buffer, Core's single-instance rule, the deferred Reset, the
 * console's line limit, the debug overlay's layout and resource groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Nucleus.Physics3D;
using Nucleus.Rendering;
using Nucleus.UI.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The "Engine" collection shares one EngineFixture, and xUnit does not run tests of one
    /// collection in parallel, so only one Core exists at a time.
    /// </summary>
    [Collection("Engine")]
    public class CoreTests
    {
        private readonly EngineFixture fx;

        public CoreTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void CoreRunsControlsTakesATapAndDrawsLabelsInBothFontKinds()
        {
            // Uses the ForwardDX9 rendering type instead of WithCore's default Basic.
            fx.WithCore(core =>
            {
                var clicks = 0;
                var button = new ButtonControl(60, 30) { Origin = new Vector2(50, 50) };
                button.OnRelease.Add(b => clicks++);
                core.ControlManager.AddControl(button);
                // The same asset path is loaded once as a SpriteFont and once as a NucleusFont,
                // red and blue respectively, so each font kind's pixels can be told apart in the
                // back buffer.
                var sprite = new LabelControl { Text = "Sprite", Color = Color.Red, Font = core.ContentManager.Load<SpriteFont>("fonts\\nFont18"), Origin = new Vector2(300, 20) };
                var nucleus = new LabelControl { Text = "Nucleus", Color = Color.Blue, Font = core.ContentManager.Load<NucleusFont>("fonts\\nFont18"), Origin = new Vector2(300, 200) };
                core.ControlManager.AddControl(sprite);
                core.ControlManager.AddControl(nucleus);

                // Tap is a press and a release, each followed by two frames so the input manager
                // reads the panel and the button reacts.
                EngineFixture.Tap(core, new Vector2(120, 120));

                Assert.Equal(1, clicks);
                var pixels = EngineFixture.BackBuffer(core);
                // Count clips the rectangle to the 800x480 screen, so bounds reaching past it are
                // still safe; more than 20 strongly red pixels inside the label's bounds means its
                // text was drawn.
                Assert.True(EngineFixture.Count(pixels, sprite.Bounds, c => c.R > 150 && c.G < 80 && c.B < 80) > 20);
                Assert.True(EngineFixture.Count(pixels, nucleus.Bounds, c => c.B > 150 && c.R < 80 && c.G < 80) > 20);
            }, RenderingType.ForwardDX9);
        }

        [Fact]
        public void OnlyOneInitializedCoreAtATimeAndDisposeAllowsTheNext()
        {
            // Runs on the fixture's thread without WithCore, because this test makes and disposes
            // its Cores itself.
            fx.Run(() =>
            {
                var first = new Core(fx.Graphics, RenderingType.Basic);
                first.Initialize(fx.Game);
                try
                {
                    // xUnit's Assert.Throws matches the exact type, so the Core constructor must
                    // throw a plain Exception here.
                    Assert.Throws<Exception>(() => new Core(fx.Graphics, RenderingType.Basic));
                }
                finally
                {
                    // Disposed in finally so a failed assertion still leaves no initialized Core
                    // behind for later tests.
                    first.Dispose();
                }
                Assert.Null(Core.Instance);
                // The second Core is built through the GraphicsDevice overload rather than the
                // GraphicsDeviceManager one.
                var second = new Core(fx.Graphics.GraphicsDevice, RenderingType.Basic);
                second.Initialize(fx.Game);
                Assert.Same(second, Core.Instance);
                second.Dispose();
            });
        }

        [Fact]
        public void ResetRunsAtTheEndOfDrawDropsControlsAndRegistersTheDefaultsAgain()
        {
            fx.WithCore(core =>
            {
                var label = new LabelControl();
                core.ControlManager.AddControl(label);
                var content = core.ContentManager;
                var calls = 0;
                // The callback is only queued here; the test expects it to run once, at the end of
                // a draw.
                core.Reset(() => calls++);
                // An update alone does not reset: the label is still registered afterwards.
                core.Update(new GameTime());
                Assert.True(core.ControlManager.Controls.ContainsKey(label.ID));

                EngineFixture.Frame(core);
                EngineFixture.Frame(core);

                Assert.Equal(1, calls);
                Assert.False(core.ControlManager.Controls.ContainsKey(label.ID));
                // After the reset the default managers are registered as controls again.
                Assert.Contains(core.EventManager, core.ControlManager.Controls.Values);
                Assert.Contains(core.InputManager as IControl, core.ControlManager.Controls.Values);
                Assert.NotSame(content, core.ContentManager);
                Assert.Equal("Content", core.ContentManager.RootDirectory);

                var kept = core.ContentManager;
                // With these arguments the test expects the content manager to be kept rather than
                // replaced.
                core.Reset(null, false, true);
                Assert.Same(kept, core.ContentManager);
            });
        }

        [Fact]
        public void ConsoleKeepsOnlyItsLastMaxLines()
        {
            // Needs no Core, so it runs directly on the test thread.
            var console = new DefaultConsoleManager();
            for (int i = 0; i < 10; i++) console.WriteLine("line " + i);
            // Lowering the limit trims on the next write: 10 lines plus "last" are cut to the
            // newest 3.
            console.MaxLines = 3;
            console.WriteLine("last");
            Assert.Equal(new[] { "line 8", "line 9", "last" }, console.Lines);
        }

        [Fact]
        public void DebugOverlayStacksItsLinesAndGraphsAndPlotsSamplesInTheirRange()
        {
            fx.WithCore(core =>
            {
                // Cast to the concrete manager to reach DebugEnabled, DefaultFont and DebugInfos.
                var debug = (DefaultDebugManager)core.DebugManager;
                debug.DebugEnabled = true;
                // Samples -10 once, then 10: the graphs' range becomes -10 to 10.
                void Sample(DebugData data)
                {
                    // Two frames at -10, then five at 10, so the graph holds samples at both ends
                    // of its range.
                    debug.AddDebugData(data);
                    EngineFixture.Frame(core);
                    EngineFixture.Frame(core);
                    data.Data = 10;
                    for (int i = 0; i < 5; i++) EngineFixture.Frame(core);
                }
                // Where the next entry starts: each line moves it down by 1.2 times its height.
                int Below(IEnumerable<string> lines)
                {
                    return 30 + lines.Sum(l => (int)(debug.DefaultFont.MeasureString(l).Y * 1.2f));
                }
                int White(Color[] pixels, int x, int y, int width, int height) => EngineFixture.Count(pixels, new Rectangle(x, y, width, height), c => c == Color.White);

                var text = new DebugData(1, "text");
                debug.AddDebugData(text);
                Sample(new DebugData(-10, "graph", DebugDataVisualization.Graphic));
                var pixels = EngineFixture.BackBuffer(core);
                // The graph (300x200 at x 50) sits under the text line; its plot runs from 8% to 93%
                // of its height, and its samples are 2 pixels apart from its left side.
                int top = Below(debug.DebugInfos.Select(info => info()).Append(text.Title + ": " + FloatUtil.Format(text.Data, 2)));
                Assert.Equal(0, White(pixels, 280, top + 10, 20, 5));
                Assert.True(White(pixels, 286, top + 17, 8, 168) > 160);
                Assert.True(White(pixels, 47, top + 100, 6, 1) > 0);
                Assert.True(White(pixels, 53, top + 14, 6, 4) > 4);

                // Clears the graph's data so the bar is drawn alone.
                debug.Reset();
                Sample(new DebugData(-10, "bar", DebugDataVisualization.BarGraphic));
                pixels = EngineFixture.BackBuffer(core);
                // The bar (15 wide in a 50 wide box at x 50) rises from the lower line to the upper
                // one at the top of the range.
                top = Below(debug.DebugInfos.Select(info => info()));
                Assert.Equal(0, White(pixels, 70, top + 10, 10, 5));
                // Every pixel of the 10x168 strip must be white: 1680.
                Assert.Equal(10 * 168, White(pixels, 70, top + 17, 10, 168));
            });
        }

        [Fact]
        public void ResourceGroupsAreDisposedTogether()
        {
            fx.WithCore(core =>
            {
                // A disposed MemoryStream reports CanRead false, which shows whether its group was
                // disposed.
                var a = new MemoryStream();
                var b = new MemoryStream();
                var other = new MemoryStream();
                core.ResourceManager.RegisterResource("level", a);
                core.ResourceManager.RegisterResource("level", b);
                core.ResourceManager.RegisterResource("menu", other);
                core.ResourceManager.DisposeResourceGroup("level");
                Assert.False(a.CanRead || b.CanRead);
                Assert.True(other.CanRead);
                // Disposing an already disposed group must not throw.
                core.ResourceManager.DisposeResourceGroup("level");
                // The test expects a reset with these arguments to leave the "menu" group
                // undisposed.
                core.Reset(null, false, true);
                Assert.True(other.CanRead);
            });
        }
    }
}
