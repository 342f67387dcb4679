using System;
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
            fx.WithCore(core =>
            {
                var clicks = 0;
                var button = new ButtonControl(60, 30) { Origin = new Vector2(50, 50) };
                button.OnRelease.Add(b => clicks++);
                core.ControlManager.AddControl(button);
                var sprite = new LabelControl { Text = "Sprite", Color = Color.Red, Font = core.ContentManager.Load<SpriteFont>("fonts\\nFont18"), Origin = new Vector2(300, 20) };
                var nucleus = new LabelControl { Text = "Nucleus", Color = Color.Blue, Font = core.ContentManager.Load<NucleusFont>("fonts\\nFont18"), Origin = new Vector2(300, 200) };
                core.ControlManager.AddControl(sprite);
                core.ControlManager.AddControl(nucleus);

                EngineFixture.Tap(core, new Vector2(120, 120));

                Assert.Equal(1, clicks);
                var pixels = EngineFixture.BackBuffer(core);
                Assert.True(EngineFixture.Count(pixels, sprite.Bounds, c => c.R > 150 && c.G < 80 && c.B < 80) > 20);
                Assert.True(EngineFixture.Count(pixels, nucleus.Bounds, c => c.B > 150 && c.R < 80 && c.G < 80) > 20);
            }, RenderingType.ForwardDX9);
        }

        [Fact]
        public void SoftwareCoreHasNoRenderManager3DAndStillDraws()
        {
            fx.WithCore(core =>
            {
                Assert.Null(core.RenderManager3D);
                Assert.DoesNotContain(null, core.Managers);
                EngineFixture.Frame(core);
            }, RenderingType.Software);
        }

        [Fact]
        public void OnlyOneInitializedCoreAtATimeAndDisposeAllowsTheNext()
        {
            fx.Run(() =>
            {
                var first = new Core(fx.Graphics, RenderingType.Basic);
                first.Initialize(fx.Game);
                try
                {
                    Assert.Throws<Exception>(() => new Core(fx.Graphics, RenderingType.Basic));
                }
                finally
                {
                    first.Dispose();
                }
                Assert.Null(Core.Instance);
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
                core.Reset(() => calls++);
                core.Update(new GameTime());
                Assert.True(core.ControlManager.Controls.ContainsKey(label.ID));

                EngineFixture.Frame(core);
                EngineFixture.Frame(core);

                Assert.Equal(1, calls);
                Assert.False(core.ControlManager.Controls.ContainsKey(label.ID));
                Assert.Contains(core.EventManager, core.ControlManager.Controls.Values);
                Assert.Contains(core.InputManager as IControl, core.ControlManager.Controls.Values);
                Assert.NotSame(content, core.ContentManager);
                Assert.Equal("Content", core.ContentManager.RootDirectory);

                var kept = core.ContentManager;
                core.Reset(null, false, true);
                Assert.Same(kept, core.ContentManager);
            });
        }

        [Fact]
        public void ResourceGroupsAreDisposedTogether()
        {
            fx.WithCore(core =>
            {
                var a = new MemoryStream();
                var b = new MemoryStream();
                var other = new MemoryStream();
                core.ResourceManager.RegisterResource("level", a);
                core.ResourceManager.RegisterResource("level", b);
                core.ResourceManager.RegisterResource("menu", other);
                core.ResourceManager.DisposeResourceGroup("level");
                Assert.False(a.CanRead || b.CanRead);
                Assert.True(other.CanRead);
                core.ResourceManager.DisposeResourceGroup("level");
                core.Reset(null, false, true);
                Assert.True(other.CanRead);
            });
        }
    }
}
