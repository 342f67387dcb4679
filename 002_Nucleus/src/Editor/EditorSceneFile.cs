/*
 * Holds a scene's name and content for NSerialize. The constructor creates a SceneContent, so a
 * new instance never starts with it null.
 */
namespace Nucleus.Editor
{
    /// <summary>
    /// Scene file.
    /// </summary>
    public class EditorSceneFile
    {
        [NSerialize]
        public string Name { get; set; }
        
        /// <summary>
        /// Scene resources.
        /// </summary>
        [NSerialize]
        public SceneContent SceneContent { get; set; }

        public EditorSceneFile()
        {
            SceneContent = new SceneContent();
        }

    }
}
