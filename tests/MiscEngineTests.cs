/*
 * Exercises a mix of engine helpers: height maps read from textures, the skybox mesh, side-by-side
 * stereo drawing, 3D text meshes, the LZMA and NZ compressors, math and rectangle utilities, and
 * the audio manager. Tests that need a graphics device or a running core go through the shared
 * engine fixture. Several of them draw and then read the back buffer to check what reached the
 * screen, and the audio test resets the global MediaPlayer afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Nucleus;
using Nucleus.Compression;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class MiscEngineTests
    {
        private readonly EngineFixture fx;

        public MiscEngineTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void HeightMapReadsHeightsFromTheRedChannel()
        {
            fx.Run(() =>
            {
                var texture = new Texture2D(fx.Graphics.GraphicsDevice, 3, 2);
                // Pixels fill row by row: the red values 10, 20, 30 make row 0 and 40, 50, 128
                // make row 1. The 99s in green and blue must be ignored.
                texture.SetData(new[] { new Color(10, 0, 0), new Color(20, 99, 99), new Color(30, 0, 0), new Color(40, 0, 0), new Color(50, 0, 0), new Color(128, 0, 0) });
                var map = new HeightMap();
                map.ReadFromTexture(texture, 0.1f);
                Assert.Equal((3, 2), (map.Width, map.Height));
                // Heights are red times the 0.1 scale, indexed [x, y]: red 20 at column 1, row 0
                // gives 2; red 40 at column 0, row 1 gives 4; red 128 gives 12.8.
                Assert.Equal(2f, map.Heights[1, 0], 4);
                Assert.Equal(4f, map.Heights[0, 1], 4);
                Assert.Equal(12.8f, map.Heights[2, 1], 4);
                // A sphere centred at that texel's 12.8 height meets the map, while one centred at
                // 10 is 2.8 away, beyond its 0.5 radius.
                Assert.True(map.Intersects(new BoundingSphere(new Vector3(4, 12.8f, -2), 0.5f), 2, 1));
                Assert.False(map.Intersects(new BoundingSphere(new Vector3(4, 10, -2), 0.5f), 2, 1));
                Assert.True(map.Intersects(new BoundingSphere(new Vector3(2, 7, 0), 0.5f), 7, 1, 0));
            });
        }

        [Fact]
        public void SkyboxSurroundsACameraInsideIt()
        {
            fx.WithCore(core =>
            {
                var sky = new Skybox();
                var device = core.GraphicsDevice;
                foreach (var look in new[] { new Vector3(0.3f, 0.4f, -1), new Vector3(-0.5f, -0.6f, 1) })
                {
                    var effect = new BasicEffect(device)
                    {
                        DiffuseColor = Color.SkyBlue.ToVector3(),
                        View = Matrix.CreateLookAt(Vector3.Zero, look, Vector3.Up),
                        Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, device.Viewport.AspectRatio, 0.1f, 10),
                    };
                    device.Clear(Color.Black);
                    // With culling off, triangles show from inside whatever their winding. With
                    // depth testing off, draw order cannot hide any of them.
                    device.RasterizerState = RasterizerState.CullNone;
                    device.DepthStencilState = DepthStencilState.None;
                    device.SetVertexBuffer(sky.Mesh);
                    device.Indices = sky.Indices;
                    effect.CurrentTechnique.Passes[0].Apply();
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 12);
                    // No black may remain in either view direction, so the sky drawn within the
                    // 0.1 to 10 depth range must fill the whole screen.
                    Assert.DoesNotContain(Color.Black, EngineFixture.BackBuffer(core));
                }
            });
        }

        [Fact]
        public void StereoscopicManagerDrawsEachEyeIntoItsHalfOfTheScreen()
        {
            fx.WithCore(core =>
            {
                var camera = new TargetCamera3D { Position = new Vector3(0, 0, 10), Target = Vector3.Zero };
                core.CameraManager.Camera3D = camera;
                core.ControlManager.AddControl(camera);
                var stereo = core.StereoscopicManager;
                stereo.OnDrawLeftEye += () => core.GraphicsDevice.Clear(Color.Red);
                stereo.OnDrawRightEye += () => core.GraphicsDevice.Clear(Color.Blue);
                stereo.Initialize3D(StereoscopicType.SBSVertical);
                stereo.DistanceBetweenEyes = 1;
                // SBSVertical splits the back buffer into two 400 by 480 halves, with the right
                // eye's half starting at x 400.
                Assert.Equal((new Vector2(400, 480), new Vector2(400, 0)), (stereo.RightEyeSize, stereo.RightEyePosition));

                EngineFixture.Frame(core);

                var pixels = EngineFixture.BackBuffer(core);
                // Every pixel of the left half is red and every pixel of the right half is blue,
                // so each eye's drawing lands only in its own half.
                Assert.Equal(400 * 480, EngineFixture.Count(pixels, new Rectangle(0, 0, 400, 480), c => c == Color.Red));
                Assert.Equal(400 * 480, EngineFixture.Count(pixels, new Rectangle(400, 0, 400, 480), c => c == Color.Blue));
                // After the frame, the camera's view sits DistanceBetweenEyes from its position,
                // and the frustum is rebuilt from that shifted view.
                Assert.Equal(1, Vector3.Distance(Matrix.Invert(camera.View).Translation, camera.Position), 3);
                Assert.Equal(camera.View * camera.Projection, camera.Frustum.Matrix);

                var screenshot = new Screenshot();
                var shot = new Color[EngineFixture.Width * EngineFixture.Height];
                screenshot.GetData(shot);
                Assert.Equal(pixels, shot);
            });
        }

        [Fact]
        public void Font3DActorBuildsOneMeshPerCharacter()
        {
            fx.WithCore(core =>
            {
                var font = new NucleusFont3D();
                var glyph = new NucleusFontChar3D();
                foreach (var p in new[] { new Point(0, 0), new Point(4, 0), new Point(2, 6) })
                    glyph.Vertices.Add(new NucleusFontVertex_Position3D { Position = p });
                font.Chars.Add('A', glyph);
                var actor = new Font3DActor(font) { Text = "AAA" };

                // Three repeats of one glyph still give a single mesh of six vertices; the sixth
                // lands at (2, 1, 6), from the glyph's third point (2, 6).
                var mesh = Assert.Single(actor.Meshes).Value;
                Assert.Equal(6, mesh.NumVertices);
                var vertices = new VertexPositionColor[6];
                mesh.VertexBuffer.GetData(vertices);
                Assert.Equal(new Vector3(2, 1, 6), vertices[5].Position);
                // The text is rebuilt as soon as it is set, so a character missing from the font
                // throws at that point.
                Assert.Throws<KeyNotFoundException>(() => actor.Text = "B");
            });
        }

        [Fact]
        public void CompressionRoundTripsThroughLzmaAndNZ()
        {
            // 3000 bytes with no two equal neighbours (multiples of 7 become 200, the rest are i
            // mod 13), then fifty 5s and three single bytes: 3053 bytes in all.
            var data = Enumerable.Range(0, 3000).Select(i => (byte)(i % 7 == 0 ? 200 : i % 13)).Concat(Enumerable.Repeat((byte)5, 50)).Concat(new byte[] { 1, 2, 3 }).ToArray();

            var lzma = new MemoryStream();
            CompressionManager.CompressStream(CompressionType._7zip, new MemoryStream(data), lzma, null);
            // In the LZMA header, five property bytes come before an eight-byte uncompressed size;
            // all 0xFF marks that size as unknown.
            Assert.Equal(Enumerable.Repeat((byte)0xFF, 8), lzma.ToArray().Skip(5).Take(8));
            lzma.Position = 0;
            var back = new MemoryStream();
            CompressionManager.Decompress(CompressionType._7zip, lzma, back);
            Assert.Equal(data, back.ToArray());
            Assert.Throws<Exception>(() => CompressionManager.Decompress(CompressionType._7zip, new MemoryStream(new byte[3]), new MemoryStream()));

            var nz = new MemoryStream();
            CompressionManager.CompressStream(CompressionType.NZ, new MemoryStream(data), nz, null);
            // The layout read below costs 5 bytes for the string "file", 4 for the rule count, 9
            // per rule and 4 for the kept length. With one rule and 3003 kept bytes that totals
            // 3025, under the 3073 bound.
            Assert.True(nz.Length < data.Length + 20);
            nz.Position = 0;
            var reader = new BinaryReader(nz);
            Assert.Equal("file", reader.ReadString());
            var rules = Enumerable.Range(0, reader.ReadInt32()).Select(i => (start: reader.ReadInt32(), value: reader.ReadByte(), times: reader.ReadInt32())).ToList();
            // The only run is the fifty 5s at offset 3000, so every other byte stays in the kept
            // block.
            Assert.Equal(new[] { (3000, (byte)5, 50) }, rules);
            var kept = reader.ReadBytes(reader.ReadInt32());
            var rebuilt = new List<byte>();
            int next = 0;
            while (rebuilt.Count < data.Length)
            {
                // At each output position, a rule starting there expands into its run; otherwise
                // the next kept byte is copied. When no rule matches, FirstOrDefault gives a tuple
                // with times 0.
                var rule = rules.FirstOrDefault(r => r.start == rebuilt.Count);
                if (rule.times > 0) rebuilt.AddRange(Enumerable.Repeat(rule.value, rule.times));
                else rebuilt.Add(kept[next++]);
            }
            Assert.Equal(data, rebuilt);
            // All 3003 kept bytes must be used up, so no byte is stored both inside a run and as a
            // literal.
            Assert.Equal(kept.Length, next);
        }

        [Fact]
        public void MathHelpersReadOperatorsHeadingsRotationsAndBounds()
        {
            var operation = "3X";
            Assert.Equal(MathOperation.Multiplication, MathUtil.GetOperation(ref operation));
            // The operator is stripped from the string passed by ref, leaving only the operand.
            Assert.Equal("3", operation);

            // Up and to the left: a quarter turn of heading, whatever the pitch.
            Assert.Equal(MathHelper.PiOver2, Vector3Util.AngleTo(Vector3.Zero, new Vector3(-3, 4, 0)).Y, 5);
            Assert.Equal(MathHelper.PiOver2, QuaternionExtensions.AngleTo(Vector3.Zero, new Vector3(-3, 4, 0)).Y, 5);

            var rotation = Quaternion.CreateFromYawPitchRoll(0.5f, 0.3f, 0.2f);
            var orientation = (Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(1, 2, 3)).GetOrientation();
            // Compared by the absolute dot product because q and -q describe the same rotation;
            // the translation must not disturb the extracted orientation.
            Assert.True(Math.Abs(Quaternion.Dot(rotation, orientation)) > 0.9999f);

            var sphere = (Matrix.CreateScale(1, 3, 2) * Matrix.CreateTranslation(1, 2, 3)).GetBoundSphere(2);
            Assert.Equal(new Vector3(1, 2, 3), sphere.Center);
            // The centre is the translation, and the radius 2 is scaled by the largest axis scale,
            // 3, giving 6.
            Assert.Equal(6, sphere.Radius, 4);
        }

        [Fact]
        public void RectanglesCentreInTheirParentAndFitWithEqualMargins()
        {
            var parent = new Rectangle(100, 50, 400, 200);
            // Only x changes: it becomes 100 + (400 - 100) / 2 = 250, while y stays 7.
            Assert.Equal(new Rectangle(250, 7, 100, 20), RectangleUtil.Center(new Rectangle(30, 7, 100, 20), CenterPosition.HorizontalCenter, parent));
            // A 2:1 rectangle fitted into 100 by 100 becomes 100 by 50, with (100 - 50) / 2 = 25
            // above it; the next line mirrors this on x.
            Assert.Equal(new Rectangle(0, 25, 100, 50), RectangleUtil.AdjustWithRatio(new Rectangle(0, 0, 200, 100), 100, 100, true));
            Assert.Equal(new Rectangle(25, 0, 50, 100), RectangleUtil.AdjustWithRatio(new Rectangle(0, 0, 100, 200), 100, 100, true));
        }

        [Fact]
        public void AudioManagerLeavesTheUsersMusicAloneAndRepeatsOnlyWhenAsked()
        {
            fx.WithCore(core =>
            {
                var users = core.ContentManager.Load<Song>("sound\\music\\futuron_ost_track1");
                MediaPlayer.Play(users);
                try
                {
                    var audio = new AudioManager();
                    // The song started above counts as the user's music, and loading a game song
                    // neither stops nor replaces it.
                    Assert.True(audio.ListeningToMusic);
                    audio.LoadSong("sound\\music\\battle", "battle");
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                    Assert.Same(users, MediaPlayer.Queue.ActiveSong);

                    audio.UserChosenToListenToGame();
                    audio.PlayMusic("battle", true);
                    Assert.True(MediaPlayer.IsRepeating);
                    audio.PlayMusic("battle", false);
                    Assert.False(MediaPlayer.IsRepeating);
                }
                finally
                {
                    // MediaPlayer is global, so playback and repeat are reset even when an
                    // assertion fails.
                    MediaPlayer.Stop();
                    MediaPlayer.IsRepeating = false;
                }
            });
        }
    }
}
