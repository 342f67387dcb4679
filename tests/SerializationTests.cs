/*
 * Exercises Nucleus serialization end to end: attribute-marked members written through SaveFile,
 * the raw SerializationData tree in its binary form, UpdateFile, editor project and scene files,
 * and references to controls. Most tests run inside fx.WithCore so the engine's
 * SerializationManager and ControlManager exist. They write to a MemoryStream, then read back from
 * a new stream over its bytes, so each read starts at position zero. Profile and the shape types
 * supply members of each kind the serializer must handle, and Profile's Events list records which
 * load hooks ran and in what order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using Microsoft.Xna.Framework;
using Nucleus;
using Nucleus.Editor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Marker interface with no members; members declared as IShape let the tests check that the
    /// concrete Circle or Square type is restored, not just the declared one.
    /// </summary>
    public interface IShape { }

    public class Circle : IShape
    {
        /// <summary>
        /// A field rather than a property, so the round trip covers both member kinds alongside
        /// Square.Side.
        /// </summary>
        [NSerialize]
        public float Radius;
    }

    public class Square : IShape
    {
        [NSerialize]
        public int Side { get; set; }
    }

    public enum Mood { Calm, Angry }

    public class Follower
    {
        /// <summary>
        /// Marked with false, and the control test expects it written as a "control:" reference by
        /// the target's id instead of the control's own members.
        /// </summary>
        [NSerialize(false)]
        public IControl Target { get; set; }
    }

    /// <summary>
    /// Holds one member of each kind the serializer is tested on; unmarked members and null values
    /// are expected not to survive, and the four hook methods append to Events so tests can check
    /// which ran and their order.
    /// </summary>
    public class Profile : ISaveFile, NCustomSerialiable
    {
        [NSerialize] public string Name { get; set; }
        [NSerialize] public int Level;
        [NSerialize] public Mood Mood { get; set; }
        [NSerialize] public Vector3 Place { get; set; }
        [NSerialize] public DateTime Saved { get; set; }
        [NSerialize] public List<int> Scores { get; set; }
        [NSerialize] public List<IShape> Shapes { get; set; }
        [NSerialize] public IShape Favourite { get; set; }
        [NSerialize] public string[] Tags { get; set; }
        [NSerialize] public string Note { get; set; }
        /// <summary>
        /// Private field with the attribute; its value reaches the stream only through this
        /// attribute, since the Secret property itself is unmarked.
        /// </summary>
        [NSerialize] private short secret;
        /// <summary>
        /// Carries no attribute, so a load leaves it at zero even after Sample sets it to 42.
        /// </summary>
        public int Unmarked;
        /// <summary>
        /// Not serialized and created at construction, so a loaded Profile holds only what the
        /// hooks add to it.
        /// </summary>
        public List<string> Events = new List<string>();

        public Profile()
        {
            // A saved null Note is expected to leave this value in place after loading, which
            // tells a skipped null apart from an overwrite.
            Note = "from constructor";
        }

        public short Secret { get { return secret; } set { secret = value; } }

        /// <summary>
        /// Expected to run only when there is no saved data, as the isolated-storage test shows
        /// with a missing and with an empty file.
        /// </summary>
        public void LoadDefault() { Name = "new"; Level = 1; Events.Add("default"); }
        public void EndedLoading() { Events.Add("loaded"); }
        public void BeginDeserialization() { Events.Add("begin"); }
        public void EndDeserialization() { Events.Add("end"); }
    }

    [Collection("Engine")]
    public class SerializationTests
    {
        private readonly EngineFixture fx;

        public SerializationTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Puts a null inside Shapes, a null Note, a negative Secret and an unmarked value into one
        /// object so each edge case is covered by a single round trip.
        /// </summary>
        private static Profile Sample()
        {
            return new Profile
            {
                Name = "otto: the first", Level = 7, Mood = Mood.Angry, Place = new Vector3(1.5f, -2, 3), Saved = new DateTime(2013, 5, 6, 7, 8, 9),
                Scores = new List<int> { 3, 1, 2 }, Shapes = new List<IShape> { new Circle { Radius = 2.5f }, null, new Square { Side = 4 } },
                Favourite = new Square { Side = 9 }, Tags = new[] { "a", "b" }, Note = null, Secret = -5, Unmarked = 42,
            };
        }

        [Fact]
        public void SaveFileRoundTripsNSerializeMembersListsAndInterfaceTypedMembers()
        {
            fx.WithCore(core =>
            {
                var stream = new MemoryStream();
                SaveFile.Save(Sample(), stream);
                var read = SaveFile.Load<Profile>(new MemoryStream(stream.ToArray()));

                Assert.Equal(("otto: the first", 7, Mood.Angry, new Vector3(1.5f, -2, 3), new DateTime(2013, 5, 6, 7, 8, 9)), (read.Name, read.Level, read.Mood, read.Place, read.Saved));
                Assert.Equal(new[] { 3, 1, 2 }, read.Scores);
                Assert.Equal(2.5f, Assert.IsType<Circle>(read.Shapes[0]).Radius);
                Assert.Null(read.Shapes[1]);
                Assert.Equal(4, Assert.IsType<Square>(read.Shapes[2]).Side);
                Assert.Equal(9, Assert.IsType<Square>(read.Favourite).Side);
                Assert.Equal(new[] { "a", "b" }, read.Tags);
                Assert.Equal("from constructor", read.Note);
                Assert.Equal(-5, read.Secret);
                Assert.Equal(0, read.Unmarked);
                // The custom hooks fire as begin then end around deserialization, then loaded once
                // the save file is complete; default is absent because data was found.
                Assert.Equal(new[] { "begin", "end", "loaded" }, read.Events);
            });
        }

        [Fact]
        public void SaveFileInIsolatedStorageStartsFromTheDefaultsAndKeepsWhatIsSaved()
        {
            fx.WithCore(core =>
            {
                const string path = "savefiletests/profile.sav";
                using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Removes any file left by an earlier run so the first Load has nothing to
                    // read.
                    if (iso.FileExists(path)) iso.DeleteFile(path);
                }
                // With no file, Load is expected to give LoadDefault's values and only the default
                // event, without loaded.
                var fresh = SaveFile.Load<Profile>(path);
                Assert.Equal(("new", 1), (fresh.Name, fresh.Level));
                Assert.Equal(new[] { "default" }, fresh.Events);

                fresh.Level = 12;
                SaveFile.Save(fresh, path);
                Assert.Equal(12, SaveFile.Load<Profile>(path).Level);

                using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // An empty file counts as no data: Load falls back to defaults, so Level is 1
                    // rather than the saved 12.
                    iso.CreateFile(path).Dispose();
                    Assert.Equal(1, SaveFile.Load<Profile>(path).Level);
                    iso.DeleteFile(path);
                    // DeleteDirectory needs the folder empty, so the file goes first; together
                    // they leave the store as the test found it.
                    iso.DeleteDirectory("savefiletests");
                }
            });
        }

        [Fact]
        public void BinarySerializationDataKeepsTheTreeAndRejectsOtherFiles()
        {
            // A root with two values and one child node added through GetNext, which the read-back
            // finds at Sub[0].
            var root = new SerializationData();
            root.AddData("name", "otto");
            root.AddData("level", 7);
            root.GetNext().AddData("child", "x");
            var stream = new MemoryStream();
            BinarySerializationData.Write(new List<SerializationData> { root, new SerializationData() }, stream);

            var read = BinarySerializationData.Read(new MemoryStream(stream.ToArray()));
            Assert.Equal(2, read.Count);
            // Values come back as strings, so the int 7 reads as "7".
            Assert.Equal("7", read[0].Data["level"]);
            Assert.Equal("x", read[0].Sub[0].Data["child"]);
            Assert.Empty(read[1].Data);

            // Eight ASCII bytes without the Nucleus header, which Read must reject with a message
            // naming Nucleus.
            var other = new MemoryStream(Encoding.ASCII.GetBytes("NUKELANG"));
            Assert.Contains("not serialized by Nucleus", Assert.Throws<Exception>(() => BinarySerializationData.Read(other)).Message);
        }

        [Fact]
        public void UpdateFileRoundTripsItsFiles()
        {
            fx.WithCore(core =>
            {
                var up = new UpdateFile();
                up.Files.Add("textures/a.png", new UpdateFileInfo { Path = "textures/a.png", Length = 1234, LastVersionEdited = 1.5f, Edited = new DateTime(2012, 10, 21, 14, 0, 0) });
                var stream = new MemoryStream();
                UpdateFile.Serialize(up, stream);

                var read = UpdateFile.Deserialize(new MemoryStream(stream.ToArray()));
                var info = read.Files["textures/a.png"];
                Assert.Equal(("textures/a.png", 1234L, 1.5f, new DateTime(2012, 10, 21, 14, 0, 0)), (info.Path, info.Length, info.LastVersionEdited, info.Edited));

                var empty = new MemoryStream();
                BinarySerializationData.Write(new List<SerializationData>(), empty);
                // A file holding zero SerializationData entries is not a valid UpdateFile and must
                // throw.
                Assert.Throws<Exception>(() => UpdateFile.Deserialize(new MemoryStream(empty.ToArray())));
            });
        }

        [Fact]
        public void EditorProjectAndSceneFilesRoundTrip()
        {
            fx.WithCore(core =>
            {
                var project = new EditorGameProject { GameName = "Futuron", FolderPlace = "games/futuron", RenderingSystem = RenderingType.Basic };
                var added = new List<string>();
                // OnAdd fires for each Add, which the next assert checks on the single added path.
                project.ProjectFiles.OnAdd += added.Add;
                project.ProjectFiles.Add("scenes/first.scene");
                Assert.Equal(new[] { "scenes/first.scene" }, added);

                // An XNA content project as Visual Studio writes it, one element a line.
                const string xml = @"<Project>
  <ItemGroup>
    <Compile Include=""Textures\hero.png"">
      <Name>hero</Name>
      <Importer>TextureImporter</Importer>
      <Processor>TextureProcessor</Processor>
      <ProcessorParameters_ColorKeyEnabled>False</ProcessorParameters_ColorKeyEnabled>
    </Compile>
    <Compile Include=""Models\ship.fbx"">
      <Name>ship</Name>
      <ImporterParameters_Scale>2</ImporterParameters_Scale>
    </Compile>
  </ItemGroup>
</Project>";
                // SceneContent parses the content project XML; each Compile element becomes one
                // file entry, two here.
                var scene = new EditorSceneFile { Name = "first", SceneContent = new SceneContent(new MemoryStream(Encoding.UTF8.GetBytes(xml))) };
                Assert.Equal(2, scene.SceneContent.Files.Count);
                Assert.Equal((".png", "TextureImporter", "TextureProcessor"), (scene.SceneContent.Files[0].FileExtension, scene.SceneContent.Files[0].Importer, scene.SceneContent.Files[0].Processor));

                var stream = new MemoryStream();
                // Both objects go into one binary file; DeserializeAutomatic returns them in the
                // same order with their concrete types.
                BinarySerializationData.Write(new List<SerializationData> { core.SerializationManager.AutomaticSerialize(project), core.SerializationManager.AutomaticSerialize(scene) }, stream);
                var read = core.SerializationManager.DeserializeAutomatic(new MemoryStream(stream.ToArray()));

                var project2 = Assert.IsType<EditorGameProject>(read[0]);
                Assert.Equal(("Futuron", "games/futuron", RenderingType.Basic), (project2.GameName, project2.FolderPlace, project2.RenderingSystem));
                Assert.Equal(new[] { "scenes/first.scene" }, project2.ProjectFiles);
                var scene2 = Assert.IsType<EditorSceneFile>(read[1]);
                Assert.Equal("first", scene2.Name);
                Assert.Equal("Textures\\hero.png", scene2.SceneContent.Files[0].RelativePath);
                // Elements prefixed ProcessorParameters_ or ImporterParameters_ land in
                // dictionaries keyed by the rest of the name, with values kept as text.
                Assert.Equal("False", scene2.SceneContent.Files[0].ProcessorParameters["ColorKeyEnabled"]);
                Assert.Equal("2", scene2.SceneContent.Files[1].ImporterParameters["Scale"]);
                // The second file has no processor parameters, and its dictionary stays null
                // rather than empty.
                Assert.Null(scene2.SceneContent.Files[1].ProcessorParameters);
            });
        }

        [Fact]
        public void ControlReferencesAreSavedByIdAndFoundAgainAmongTheControls()
        {
            fx.WithCore(core =>
            {
                var parent = new BaseControl("hud");
                core.ControlManager.AddControl(parent);
                var child = parent.AddControl(new BaseControl("minimap"));
                var data = core.SerializationManager.AutomaticSerialize(new Follower { Target = child });
                // The reference is stored as text naming the control, not as the control's own
                // data.
                Assert.Equal("control:minimap", data.Data["Target"]);

                var stream = new MemoryStream();
                BinarySerializationData.Write(new List<SerializationData> { data }, stream);
                var read = (Follower)core.SerializationManager.DeserializeAutomatic(new MemoryStream(stream.ToArray()))[0];
                // Reading finds the existing instance among the live controls rather than building
                // a new one.
                Assert.Same(child, read.Target);

                parent.RemoveControl(child);
                read = (Follower)core.SerializationManager.DeserializeAutomatic(new MemoryStream(stream.ToArray()))[0];
                // Once the child leaves the control tree the lookup finds nothing and the member
                // is left null instead of throwing.
                Assert.Null(read.Target);
            });
        }
    }
}
