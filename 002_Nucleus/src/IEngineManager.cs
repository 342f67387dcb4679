/*
 * Base manager contract: every engine manager can be disposed and reset.
 */
namespace Nucleus
{
    public interface IEngineManager
    {
        void Dispose();
        void Reset();
    }
}
