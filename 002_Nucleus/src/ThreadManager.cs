/*
 * An engine manager built on the base control, adding no state of its own.
 */
namespace Nucleus
{
    public class ThreadManager : BaseControl, IEngineManager
    {
        public ThreadManager()
        {
        }

        public void Reset()
        {
        }
    }
}
