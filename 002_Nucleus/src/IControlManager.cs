/*
 * Top-level owner of the control collection that adds, finds by name, indexes and removes controls
 * and has Start. Unlike IControl it has non-generic AddControl and GetControl, and RemoveControl
 * returns a bool.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public interface IControlManager : INUpdateable, INDrawable, IEngineManager
    {
        ControlCollection Controls { get; }
        void AddControl(IControl control);
        IControl GetControl(string name);

        T AddControl<T>(string controlName, T control) where T : IControl;

        T AddControl<T>(T control) where T : IControl;

        T GetControl<T>(string controlName) where T : IControl;

        bool RemoveControl(IControl control);

        void Start();

        IControl this[string controlName]
        {
            get;
            set;
        }
    }
}
