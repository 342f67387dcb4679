/*
 * Engine manager whose only operation is writing one line of text.
 */
namespace Nucleus
{
    public interface IConsoleManager : IEngineManager
    {
        void WriteLine(string line);
    }
}
