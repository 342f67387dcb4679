/*
 * Wraps a serialized list of ObjectSceneData, created empty so it is never null.
 */
using System.Collections.Generic;
using Nucleus;
namespace Futuron
{
    public class SaveObjectSceneData
    {
        [NSerialize]
        public List<ObjectSceneData> SceneObjects { get; set; }
        public SaveObjectSceneData()
        {
            SceneObjects = new List<ObjectSceneData>();
        }
    }
}
