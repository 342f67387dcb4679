/*
 * Contract for save data that can reset itself to defaults and react once loading has ended.
 */
namespace Nucleus
{
    public interface ISaveFile
    {
        void LoadDefault();
        void EndedLoading();
    }
}
