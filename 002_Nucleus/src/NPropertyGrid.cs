/*
 * Control holding a selected object: assigning SelectedObject stores it and calls
 * BuildPropertyControls, which clears the child controls and, for a non-null object, reads the
 * value of every public property through reflection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;

namespace Nucleus
{
    public class NPropertyGrid : BaseControl
    {
        protected object selectedObject;
        public object SelectedObject
        {
            get
            {
                return selectedObject;
            }
            set
            {
                this.selectedObject = value;
                // Setting SelectedObject clears the child controls and reads every property. A
                // null value leaves the grid empty.
                BuildPropertyControls();
            }
        }

        public NPropertyGrid()
        {

        }

        /// <summary>
        /// Virtual, so subclasses can replace the rebuild. A getter that throws reaches the
        /// SelectedObject setter's caller as a TargetInvocationException.
        /// </summary>
        protected virtual void BuildPropertyControls()
        {
            this.Controls.Clear();
            if (selectedObject == null)
                return;
            var type = selectedObject.GetType();
            var properties = type.GetProperties();
            foreach (var p in properties)
            {
                var value = p.GetValue(selectedObject, null);
                
            }
        }
    }
}
