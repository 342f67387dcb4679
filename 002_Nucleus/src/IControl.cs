/*
 * Base contract for the control tree: a control holds children in a ControlCollection, added with
 * or without a name, fetched by name or indexer, and knows its ParentControl. It has a CallOrder
 * with a change event, BeforeDraw, Draw and Update calls, Enabled and Visible flags, LoadContent
 * with a Loaded flag, an ID and a Tag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Nucleus
{
    public interface IControl : INDisposable
    {
        T AddControl<T>(string controlName, T control) where T : IControl;

        T AddControl<T>(T control) where T : IControl;

        T GetControl<T>(string controlName) where T : IControl;

        IControl this[string controlName]
        {
            get;
            set;
        }

        void RemoveControl(IControl control);

        ControlCollection Controls { get; set; }

        event SetIntIControl OnCallOrderChanged;

        int CallOrder { get; set; }
        
        void BeforeDraw();

        void Draw();

        void Update();

        bool Enabled { get; set; }
        bool Visible { get; set; }

        void LoadContent();
        bool Loaded { get; }

        string ID { get; set; }
        IControl ParentControl { get; set; }

        void EngineReset();

        object Tag { get; set; }
    }

}
