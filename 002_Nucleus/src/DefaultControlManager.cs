using System;
using System.Collections.Generic;
using System.Linq;
using Nucleus.Rendering;

namespace Nucleus
{
    /// <summary>
    /// Default control manager.
    /// </summary>
    public class DefaultControlManager : IControlManager
    {

        #region Properties

        /// <summary>
        /// Whether or not we are looping a control update/draw.  This is used for overriding the IndexOf where we have to implicitly check for a
        /// control because we are looping.
        /// </summary>
        protected bool looping = false;

        /// <summary>
        /// Stores our looping index.
        /// </summary>
        protected int loopingIndex = 0;

        /// <summary>
        /// Keeps track of whether the call order has changed.
        /// </summary>
        bool callOrderChanged = false;

        /// <summary>
        /// [Read Only] Returns our controls.
        /// </summary>
        [NSerialize]
        public ControlCollection Controls { get; protected set; }

        /// <summary>
        /// [Read Only] Returns whether or not the manager is looping through controls for update/draw and none of the collection can be tested against except manually!
        /// </summary>
        public bool IsLooping { get { return looping; } }

        #endregion

        #region Methods

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public DefaultControlManager()
        {
            //Sets up the control list.
            Controls = new ControlCollection();
        }

        /// <summary>
        /// Gets a control from the Controls collection by its name.
        /// </summary>
        /// <param name="name">The name of the control.</param>
        /// <returns>Returns the control.</returns>
        public virtual IControl GetControl(string name)
        {
            return Controls[name];
        }

        /// <summary>
        /// Updates all the active controls in the manager.
        /// </summary>
        public virtual void Update()
        {
            if (callOrderChanged)
            {
                lock (Controls) BaseControl.OrderByCallOrder(Controls);
                callOrderChanged = false;
            }
            // IsLooping exposes this flag for the whole pass, so callers can tell they are inside
            // Update.
            looping = true;
            //Loop through all our controls.
            int count = Controls.Count;
            // Iteration goes by index from high to low instead of with an enumerator. Only
            // controls that are both Loaded and Enabled are updated.
            for (int i = count - 1; i >= 0; i--)
            {
                IControl control;
                lock (Controls)
                {
                    if (i >= Controls.Count) continue;
                    control = Controls.Values.ElementAt(i);
                }
                //Sees if the control is active.
                if (control.Loaded && control.Enabled)
                {
                    //Update it.
                    control.Update();
                }
            }
            looping = false;
        }

        /// <summary>
        /// Default draw method.
        /// </summary>
        public void Draw()
        {
            if (callOrderChanged)
            {
                lock (Controls) BaseControl.OrderByCallOrder(Controls);
                callOrderChanged = false;
            }

            // RenderManager2D is used without a null check, so it must be set. The 3D manager is
            // optional.
            IRenderManager2D rm2d = Core.Instance.RenderManager2D;
            IRenderManager3D rm3d = Core.Instance.RenderManager3D;
            bool useRM3D = rm3d != null;

            // Both managers are started before any control draws and are ended after the loop,
            // with 2D ended last.
            rm2d.StartDraw();
            if (useRM3D) rm3d.StartDraw();

            //Loop through our controls list.
            looping = true;
            // Over a copy taken under the lock that adds and removes take: a loader thread may add
            // or remove a control meanwhile (FuturonGame's LoadRest runs on a timer thread).
            IControl[] controls;
            lock (Controls) controls = Controls.Values.ToArray();
            foreach (IControl control in controls)
            {
                //Check to see if its loaded and is actually visible.
                if (control.Loaded && control.Visible)
                {
                    // I2D controls go to the 2D manager; others go to the 3D manager only when it
                    // exists.
                    bool is2d = control is I2D;
                    // The control draws before its per-control StartDraw.
                    control.Draw();

                    if (is2d)
                    {
                        // When StartDraw rejects a control, its EndDraw is skipped as well.
                        if (!rm2d.StartDraw(control)) continue;
                    }
                    else if (useRM3D) rm3d.StartDraw(control);

                    if (is2d) rm2d.EndDraw(control);
                    else if (useRM3D) rm3d.EndDraw(control);
                }
            }
            looping = false;

            // When the stereoscopic manager takes over, it ends the frame in place of
            // rm3d.EndDraw.
            if (Core.Instance.StereoscopicManager.ShouldHandleRenderManagerDraw()) Core.Instance.StereoscopicManager.EndDraw();
            else if (useRM3D) rm3d.EndDraw();

            rm2d.EndDraw();
        }

        /// <summary>
        /// Adds a control (off an instance of the control, no key used.).
        /// </summary>
        /// <param name="control">The control to add to the manager.</param>
        public void AddControl(IControl control)
        {
            // Every add subscribes the handler again, so adding the same control twice subscribes
            // it twice.
            control.OnCallOrderChanged += new SetIntIControl(control_OnCallOrderChanged);

            //Sees if the control is loaded, if not we load it.
            if (!control.Loaded)
            {
                // Content loads before the add, so if LoadContent throws, the control is not added
                // but stays subscribed.
                control.LoadContent();
            }
            //Add the control!
            lock (Controls) Controls.Add(control.ID, control);
        }

        void control_OnCallOrderChanged(int i, IControl control)
        {
            // The flag is checked and cleared at the start of both Update and Draw.
            callOrderChanged = true;
        }

        /// <summary>
        /// Clears the control manager's cache.
        /// </summary>
        public void Reset()
        {
            // Unlike Dispose, Reset does not dispose the controls it drops.
            Controls.Clear();
            Controls = new ControlCollection();
        }

        #endregion

        #region Control management

        /// <summary>
        /// Adds a control to the ControlManager under a unique name.
        /// </summary>
        /// <typeparam name="T">The control type. Must be of NControl.</typeparam>
        /// <param name="controlName">Unique name. If not provided will attempt to use the NControl's ID inputted.</param>
        /// <param name="control">The control.</param>
        /// <returns>Controls instance.</returns>
        public T AddControl<T>(string controlName, T control) where T : IControl
        {
            // The handler is subscribed and content is loaded even when the name already exists
            // and the passed instance is not stored. In that case the stored entry is returned, or
            // default(T) if it is not a T.
            control.OnCallOrderChanged += new SetIntIControl(control_OnCallOrderChanged);

            //Sees if the control is loaded, if not we load it.
            if (!control.Loaded)
            {
                control.LoadContent();
            }

            //Check the control name.
            if (string.IsNullOrEmpty(controlName)) controlName = control.ID;
            //Add the control.
            //If the key already exists, then we are going to use it since we don't need to create a new instance.  This could cause a "subtle" issue if a control registers an event, we need to probably
            //either unregister the one passed instance of the first or send back a new instance of the second.
            if (!Controls.ContainsKey(controlName))
            {
                //Check to see if we got a unique name from the user, but the NControl had a proper ID.
                if (!string.IsNullOrEmpty(controlName)) control.ID = controlName;

                //Add the control.
                lock (Controls) Controls.Add(controlName, control);

                //Return the instance of newly created.
                return control;
            }

            //Return a cast of the control in the array by looking up the control based on the control name.
            return GetControl<T>(controlName);
        }

        /// <summary>
        /// Adds a control to the ControlManager under a unique name.
        /// </summary>
        /// <typeparam name="T">The control type. Must be of NControl.</typeparam>
        /// <param name="control">The control.</param>
        /// <returns>Controls instance.</returns>
        public T AddControl<T>(T control) where T : IControl
        {
            // In this overload a new control is added before it loads, and an empty ID is used as
            // the key as it is.
            control.OnCallOrderChanged += new SetIntIControl(control_OnCallOrderChanged);

            //Only add the control if its ID is not in the collection yet.
            if (!Controls.ContainsKey(control.ID))
            {
                //Add the control.
                lock (Controls) Controls.Add(control.ID, control);
                //Sees if the control is loaded, if not we load it.
                if (!control.Loaded)
                {
                    control.LoadContent();
                }

                return control;
            }

            //Sees if the control is loaded, if not we load it.
            if (!control.Loaded)
            {
                // The passed control is loaded even though the stored entry with its ID is the one
                // returned.
                control.LoadContent();
            }
            //Return a cast of the control in the array by looking up the control based on the control name.
            return GetControl<T>(control.ID);
        }

        /// <summary>
        /// Pulls out a control by its unique name.
        /// </summary>
        /// <typeparam name="T">The cast type to pull from. Can only be of NControl type.</typeparam>
        /// <param name="controlName">The unique name for the control.</param>
        /// <returns>Returns the control in question by the inputted key. If not found returns default(T).</returns>
        public T GetControl<T>(string controlName) where T : IControl
        {
            //If does not contain the name, default(T).
            T retVal = default(T);

            //Check for the name and make sure its the proper cast type we're asking for.
            if (Controls.ContainsKey(controlName) && Controls[controlName] is T)
            {
                //Return it as a cast.
                retVal = (T)Controls[controlName];
            }

            // default(T) is returned both when the name is missing and when the stored control is
            // not a T.
            return retVal;
        }

        /// <summary>
        /// Removes a control from the collection.
        /// </summary>
        /// <param name="control">The control to remove.</param>
        /// <returns>Boolean on whether this was successful.</returns>
        public virtual bool RemoveControl(IControl control)
        {
            // During Dispose this offsets that loop's increment, so loopingIndex stays on the same
            // position when a control removes itself while being disposed.
            loopingIndex--;
            lock (Controls) return Controls.Remove(control.ID);
        }

        /// <summary>
        /// Initialized after all the controls are added.
        /// </summary>
        public virtual void Start() { }

        /// <summary>
        /// Sets or gets a NControl by its unique ID.
        /// </summary>
        /// <param name="controlName">The unique name for the control.</param>
        public IControl this[string controlName]
        {
            get
            {
                // A missing name yields null here.
                return Controls.ContainsKey(controlName) ? Controls[controlName] : null;
            }
            set
            {
                //If the control collection does contain it we're just going to set override set the entree with the key.
                if (Controls.ContainsKey(controlName))
                {
                    // Entries set through the indexer are neither subscribed for call-order
                    // changes nor loaded.
                    Controls[controlName] = value;
                }
                else if (!Controls.ContainsKey(controlName))//Not found, attempt to add a new one.
                {
                    //Add the control.
                    lock (Controls) Controls.Add(controlName, value);
                }
            }
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Disposes the control manager.
        /// </summary>
        public void Dispose()
        {
            looping = true;
            loopingIndex = 0;
            // Count is re-read on each step, so controls removed through RemoveControl during
            // disposal are followed.
            while (loopingIndex < Controls.Count)
            {
                IControl control = Controls.Values.ElementAt(loopingIndex);
                control.Dispose();
                loopingIndex++;
            }
            looping = false;
            Controls.Clear();
            // Controls is null after this, so every other member that touches it throws
            // NullReferenceException.
            Controls = null;

        }
        #endregion
    }
}
