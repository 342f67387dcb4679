using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Nucleus.Rendering
{
    /// <summary>
    /// A rendering action
    /// </summary>
    public class RenderAction
    {
        /// <summary>
        /// Sets the surface for Beginning Draw
        /// </summary>
        public List<Action> BeforeRenderActions { get; set; }
        /// <summary>
        /// Sets the surface for Ending Draw
        /// </summary>
        public List<Action> AfterRenderActions { get; set; }

        /// <summary>
        /// New Instance
        /// </summary>
        public RenderAction()
        {
            BeforeRenderActions = new List<Action>();
            AfterRenderActions = new List<Action>();
        }
        /// <summary>
        /// Resets all
        /// </summary>
        public void Reset()
        {
            this.BeforeRenderActions.Clear();
            // Setting capacity to 0 after Clear frees the backing arrays, not just the entries.
            this.BeforeRenderActions.Capacity = 0;
            this.AfterRenderActions.Clear();
            this.AfterRenderActions.Capacity = 0;
        }
        /// <summary>
        /// Invokes Begin
        /// </summary>
        public void BeginDraw()
        {
            // Count is read on every pass, so an action that adds to this list during the loop
            // also gets run in the same pass.
            for (int i = 0; i < BeforeRenderActions.Count; i++)
            {
                BeforeRenderActions[i]();
            }

        }
        /// <summary>
        /// invokes end
        /// </summary>
        public void EndDraw()
        {
            for (int i = 0; i < AfterRenderActions.Count; i++)
            {
                AfterRenderActions[i]();
            }
        }

    }
}
