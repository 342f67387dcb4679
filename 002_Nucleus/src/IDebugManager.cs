/*
 * Debug control: memory figures as strings, registered string callbacks and DebugData entries, an
 * enable flag and exception logging.
 */
using System;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface IDebugManager : IEngineManager, IControl, INDisposable
    {
        string GetTotalMemory();
        string GetGPUMemory();
        string GetMemory();
		void AddDebugString(GetString str);
        void AddDebugData(DebugData data);

        bool DebugEnabled
        {
            get;
            set;
        }

        void WriteLog(Exception ex);

    }
}
