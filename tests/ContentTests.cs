/*
 * Checks the content manager on a fresh Core per test, run on the shared fixture's thread. Paths
 * are matched to the files on disk whatever their slashes and case. Loaded assets are cached under
 * the resolved path and read again once disposed. Loads with a callback report in the order they
 * were asked, each with its own state. On-demand textures read the stored level that matches the
 * asked size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Nucleus;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class ContentTests
    {
        private readonly EngineFixture fx;

        public ContentTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void ContentManagerResolvesBackslashesAndCaseForEveryKindOfAsset()
        {
            fx.WithCore(core =>
            {
                var content = core.ContentManager;
                // Backslashes become slashes and each segment found on disk takes its on-disk
                // spelling. As the next line shows, from the first segment not found ("Missing")
                // the rest is kept as given.
                Assert.Equal("Content/textures/ui/scroll.png", content.ResolvePath("Content\\TEXTURES\\UI\\Scroll.PNG"));
                Assert.Equal("Content/textures/Missing/x.png", content.ResolvePath("Content/Textures/Missing/x.png"));

                // With no extension and in any case the 64-pixel texture is still found, and a
                // second load written with other slashes and case returns the same cached
                // instance.
                var texture = content.Load<Texture2D>("Textures\\UI\\Scroll");
                Assert.Equal(64, texture.Width);
                Assert.Same(texture, content.Load<Texture2D>("textures/ui/SCROLL"));
                // Disposing the cached instance must not poison the cache: the next load reads the
                // file again instead of returning the disposed texture.
                texture.Dispose();
                Assert.False(content.Load<Texture2D>("Textures\\UI\\Scroll").IsDisposed);

                // The same font asset loads both as a SpriteFont and as a NucleusFont, and the
                // NucleusFont is cached like the texture.
                Assert.NotNull(content.Load<SpriteFont>("FONTS\\NFONT18"));
                var font = content.Load<NucleusFont>("Fonts\\nFont18");
                Assert.Same(font, content.Load<NucleusFont>("fonts/nfont18"));
                Assert.NotEmpty(content.LoadLanguageFile("Language\\EN-US\\futuron").Databases);

                // A missing asset throws ContentLoadException for textures and fonts alike, rather
                // than returning null.
                Assert.Throws<ContentLoadException>(() => content.Load<Texture2D>("textures\\nothing here"));
                Assert.Throws<ContentLoadException>(() => content.Load<SpriteFont>("fonts\\nothing"));
            });
        }

        [Fact]
        public void ALoadCallsItsCallbackOnceWithItsOwnState()
        {
            fx.WithCore(core =>
            {
                var content = core.ContentManager;
                // Locked because model callbacks run on a pool thread while the test thread reads
                // the list.
                var calls = new List<(object Asset, object State)>();
                SetObject2 record = (asset, state) => { lock (calls) calls.Add((asset, state)); };
                // Pumps MonoGame's queued UI work, the GPU part of the pool-thread loads, until
                // the expected calls arrive or 30 seconds pass. It then settles so that no load
                // still holds the content lock.
                void WaitForCalls(int count)
                {
                    var watch = System.Diagnostics.Stopwatch.StartNew();
                    while (calls.Count < count && watch.Elapsed.TotalSeconds < 30) EngineFixture.RunUIWork();
                    EngineFixture.Settle();
                }
                // Texture and font loads given a callback still return the asset at once, while a
                // model load returns null and delivers only through the callback.
                var texture = content.Load<Texture2D>("textures\\ui\\scroll", record, "texture");
                var font = content.Load<NucleusFont>("fonts\\nfont18", record, "font");
                // The second asks while the first is still loading on a pool thread.
                Assert.Null(content.LoadNucleusModel("models\\gaiola\\gaiolas", NucleusModelLoadOptions.DefaultOptions, record, "first"));
                Assert.Null(content.LoadNucleusModel("models\\gaiola\\gaiolas", NucleusModelLoadOptions.DefaultOptions, record, "second"));
                WaitForCalls(4);
                Assert.Equal(new object[] { "texture", "font", "first", "second" }, calls.Select(c => c.State));
                Assert.Same(texture, calls[0].Asset);
                Assert.Same(font, calls[1].Asset);
                Assert.IsType<NucleusModel>(calls[3].Asset);
                Assert.Same(calls[2].Asset, calls[3].Asset);

                // A disposed model is read again, once for all that ask while it loads.
                var disposed = (NucleusModel)calls[2].Asset;
                disposed.Dispose();
                calls.Clear();
                // After Dispose the cached model is no longer handed out: both new requests return
                // null and share one freshly read instance.
                Assert.Null(content.LoadNucleusModel("models\\gaiola\\gaiolas", NucleusModelLoadOptions.DefaultOptions, record, "third"));
                Assert.Null(content.LoadNucleusModel("models\\gaiola\\gaiolas", NucleusModelLoadOptions.DefaultOptions, record, "fourth"));
                WaitForCalls(2);
                Assert.Equal(new object[] { "third", "fourth" }, calls.Select(c => c.State));
                Assert.NotSame(disposed, calls[0].Asset);
                Assert.Same(calls[0].Asset, calls[1].Asset);
            });
        }

        [Fact]
        public void OnDemandTexturesReadTheLevelThatFitsAndResize()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Content", "ondemandtextures");
            Directory.CreateDirectory(folder);
            try
            {
                using (var writer = new BinaryWriter(File.Create(Path.Combine(folder, "Pattern.ntex"))))
                {
                    // BinaryWriter writes each ASCII char as one byte. The two levels that follow
                    // go largest first, each as width, height and four RGBA bytes per pixel: 4x4
                    // red, then 2x2 blue.
                    foreach (char c in "NUKETEX2D") writer.Write(c);
                    writer.Write(0.1f);
                    writer.Write(2);
                    foreach (var (size, color) in new[] { (4, Color.Red), (2, Color.Blue) })
                    {
                        writer.Write(size);
                        writer.Write(size);
                        for (int i = 0; i < size * size; i++) writer.Write(new[] { color.R, color.G, color.B, color.A });
                    }
                }
                fx.WithCore(core =>
                {
                    // Asking for size 2 gives the 2x2 blue level rather than the 4x4 one, and the
                    // same call with other case and slashes returns the cached object.
                    var texture = core.ContentManager.LoadTexture("ONDEMANDTEXTURES\\pattern", 2);
                    Assert.Equal(2, texture.Texture.Width);
                    var pixels = new Color[4];
                    texture.Texture.GetData(pixels);
                    Assert.Equal(Color.Blue, pixels[0]);
                    Assert.Same(texture, core.ContentManager.LoadTexture("ondemandtextures/PATTERN", 2));

                    var small = texture.Texture;
                    // Resizing replaces the texture and disposes the old one. Asking for 1, below
                    // the smallest stored level, still gives the 2x2 level.
                    texture.Resize(4);
                    Assert.True(small.IsDisposed);
                    Assert.Equal(4, texture.Texture.Width);
                    texture.Resize(1);
                    Assert.Equal(2, texture.Texture.Width);
                    // Loaded by its full name through Load<Texture2D>, the same file gives its
                    // largest level.
                    Assert.Equal(4, core.ContentManager.Load<Texture2D>("ondemandtextures/pattern.ntex").Width);
                    texture.Dispose();
                    Assert.True(texture.IsDisposed);
                    Assert.Equal(2, core.ContentManager.LoadTexture("ondemandtextures/pattern", 2).Texture.Width);
                });
            }
            finally
            {
                // Removes the test's own content folder even when an assertion failed.
                Directory.Delete(folder, true);
            }
        }
    }
}
