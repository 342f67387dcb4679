/*
 * Empty type with a parameterless constructor and no fields or behavior.
 */
using Nucleus;

namespace Futuron
{
    public class SaveSceneStateData
    {
        public SaveSceneStateData()
        {
        }
    }
}
