/*
 * Control and engine manager with a single switchable EditorEnabled flag.
 */
namespace Nucleus
{
    public interface IEditorManager : IControl, INDisposable, IEngineManager
    {
        bool EditorEnabled
        {
            get;
            set;
        }
    }
}
