using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
namespace Nucleus
{
    /// <summary>
    /// Base node of the control tree: owns its children by ID, forwards load, update, draw, reset
    /// and dispose to them, and defers adds and removes made during Update or Draw.
    /// </summary>
    public class BaseControl : IControl, INDisposable, IDisposable, INCanSerialize
    {
		protected string id;
		/// <summary>
		/// Gets or sets a collection of <see cref="Control"/>, which are the children
		/// of this object.
		/// </summary>
        [NSerialize]
		public ControlCollection Controls { get; set; }

        /// <summary>
        /// Call order index, this is to order the way the control calls Update/Draw
        /// Lower index, then means the control has an earlier call to Update/Draw
        /// </summary>
        public int CallOrder
        {
            get { return callOrder; }
            set
            {
                // The event fires before the field is written, so a handler reading CallOrder
                // still sees the old value; the new one arrives as the argument.
                if (value != callOrder)
                {
                    if (OnCallOrderChanged != null)
						OnCallOrderChanged(value,this);
                }

                callOrder = value;
            }
        }
        /// <summary>
        /// Default of 100 lets controls be placed before or after the unset ones with lower or
        /// higher values.
        /// </summary>
        protected int callOrder = 100;
		protected bool callOrderChanged;
		public event SetIntIControl OnCallOrderChanged;

		/// <summary>
		/// Gets or sets if this control is serializable.
		/// </summary>
		public bool ShouldSerialize { get; set; }
		
		protected bool loaded;
		/// <summary>
		/// Gets or sets value indicating whether this control has loaded all its needed content.
		/// </summary>
		public bool Loaded
		{
			get { return loaded; }
			set
			{
				// OnLoaded fires on every assignment of true, including repeated ones, and never
				// when set to false.
				loaded = value;
				if (value && OnLoaded != null)
					OnLoaded();
			}
		}
		/// <summary>
		/// Gets or sets a string to uniquely identify this control within its context.
		/// </summary>
		[NSerialize]
		public string ID
		{
			get { return id; }
			set { id = value; }
		}
		/// <summary>
		/// Gets the object which owns this control.
		/// </summary>
        [NSerialize(false)]
		public IControl ParentControl { get; set;}
		/// <summary>
		/// Gets or sets object holding extra data about this control.
		/// If this control is instatiated by the engine, this might hold some engine 
		/// specific information.
		/// </summary>
		public object Tag { get; set; }
		
		private bool enabled;
        /// <summary>
        /// Gets or sets a value indicating if this control and all its children controls are updated.
        /// </summary>
        public bool Enabled
		{ 
			get { return enabled; }
			set 
			{
				// As with CallOrder, handlers run before the field changes.
				if (enabled != value && OnEnabledChanged != null)
					OnEnabledChanged(value);
				
				enabled = value;
			}
		}
        /// <summary>
        /// Gets or sets a value indicating if this control and all its children controls are drawn.
        /// </summary>
        private bool visible;
		public bool Visible
		{ 
			get { return visible; }
			set 
			{
				if (visible != value && OnVisibleChanged != null)
					OnVisibleChanged(value);
				
				visible = value;
			}
		}

		public event SetVoid OnLoaded;
		public event SetBool OnEnabledChanged;
		public event SetBool OnVisibleChanged;

		/// <summary>
		/// Constructor.  Creates control uniquely identified by "id".
		/// </summary>
		/// <param name="id">Unique control identifier.</param>
		public BaseControl(string id)
		{
			ShouldSerialize = true;
			Enabled = true;
			Visible = true;
			
			this.id = id;	
			Controls = new ControlCollection();
		}
			
		public BaseControl ()
		{
			ShouldSerialize = true;
			Enabled = true;
			Visible = true;
			
			// Without an explicit id a fresh GUID string keeps the key unique within the parent's
			// Controls.
			id = (Guid.NewGuid()).ToString();
			Controls = new ControlCollection();
		}
		
		public virtual void EngineReset()
		{
            // EngineReset, LoadContent and Dispose set looping but not foreachLooping, so children
            // added or removed during them change Controls at once.
            looping = true;
            for (loopingIndex = 0; loopingIndex < Controls.Count; loopingIndex++)
            {
                var control = Controls.Values.ElementAt(loopingIndex);
                control.EngineReset();           
            }
            looping = false;
        }
		
		/// <summary>
		/// Loads all the content required for this control.
		/// </summary>
		public virtual void LoadContent()
		{
            looping = true;
            for (loopingIndex = 0; loopingIndex < Controls.Count; loopingIndex++)
            {
                var control = Controls.Values.ElementAt(loopingIndex);
                // Children that already loaded, for instance through AddControl, are skipped.
                if (!control.Loaded)
                {
                    control.LoadContent();
                }
            }
            looping = false;
			// Set after the children so OnLoaded sees them loaded.
			Loaded = true;
		}
		/// <summary>
		/// Updates the state of the control, then all children. Only called if <see cref="Loaded"/> is
		/// true.
		/// </summary>
		public virtual void Update()
		{
			if (Loaded)
			{
                var engine = Core.Instance;
				
				// Set when a child's CallOrder changes; the flag is cleared here.
				if (callOrderChanged)
				{
                    OrderByCallOrder(Controls);
                    callOrderChanged = false;
				}

                foreachLooping = true;
				looping = true;
                var stop = Controls.Count - 1;
                // Children are updated from last to first.
                for (var i = stop; i >= 0; i--)
                {
                    // ElementAt on Values walks the collection each time, so a full pass costs
                    // quadratic time in the child count.
                    var control = Controls.Values.ElementAt(i);
                    if (control.Loaded && control.Enabled)
                        control.Update();
                }
                looping = false;
                foreachLooping = false;
				// Applies the adds and removes that children queued while foreachLooping was set.
				ModifyControls();
			}
		}

        public bool IsLooping
        {
            get { return looping; }
        }

        public bool IsForeachLooping
        {
            get { return foreachLooping; }
        }
		
		public virtual void ModifyControls()
		{
			// Removals run before additions, so a control queued for both in one pass ends up in
			// Controls.
			if (deleteControls)
			{
				for (int i = 0; i < toDelete.Count; i++)
				{
					var d = toDelete[i];
					RemoveControl(d);
				}
                toDelete.Clear();
                toDelete.Capacity = 0;
                // The queues are dropped after use; AddControl and RemoveControl create them again
                // when needed.
                toDelete = null;
				deleteControls = false;
			}
			if (addControls)
			{
				for (int i = 0; i < toAdd.Count; i++)
				{
					var d = toAdd[i];
					AddControl(d);
				}
                toAdd.Clear();
                toAdd.Capacity = 0;
                toAdd = null;
				addControls = false;
			}
		}

        public virtual void BeforeDraw()
        {

        }

		/// <summary>
		/// Draws the control. Only called if <seealso cref="Loaded"/> is true.
		/// </summary>
		public virtual void Draw()
		{
			if (Loaded)
			{
				var manager = Core.Instance.RenderManager2D;
				var manager3D = Core.Instance.RenderManager3D;
				bool has3DManager = manager3D != null;
				
				if (callOrderChanged)
				{
                    OrderByCallOrder(Controls);
					callOrderChanged = false;
				}
				
				looping = true;
				foreachLooping = true;
			
				// A foreach here would throw if Controls changed, which is why adds and removes
				// are queued during the pass.
				foreach (var control in Controls.Values)
				{
					if (control.Loaded && control.Visible)
					{
						bool is2D = control is I2D;
                        control.BeforeDraw();
                        if (is2D)
                        {
                            // A 2D child the 2D manager refuses is skipped, with neither Draw nor
                            // EndDraw.
                            if (!manager.StartDraw(control))
                                continue;
                        }
                        else
                        {
                            // Non-2D children still draw when there is no 3D manager, only without
                            // StartDraw and EndDraw.
                            if (has3DManager)
                                manager3D.StartDraw(control);
                        }

						control.Draw();
						
						if (is2D)
                            manager.EndDraw(control);
                        else if (has3DManager)
                        {
                            manager3D.EndDraw(control);
                        }
                    }
				}
				
				looping = false;
				foreachLooping = false;
				ModifyControls();
			}
		}
		protected bool looping;
		protected bool foreachLooping;
		protected int loopingIndex;
		
		protected bool deleteControls;
		protected bool addControls;
		protected List<IControl> toDelete;
		protected List<IControl> toAdd;
		
		public event SetVoid OnCanModifyControls;
		
		public virtual T AddControl<T>(T control) where T : IControl
		{
            // While a pass runs the control is only queued; it is not added, hooked to call-order
            // changes or loaded until ModifyControls.
            if (foreachLooping)
            {
                addControls = true;
                if (toAdd == null)
                    toAdd = new List<IControl>();
                toAdd.Add(control);
            }
            else
            {
                // The handler is attached even when the ID is already taken and the control is not
                // added.
                control.OnCallOrderChanged += control_OnCallOrderChanged;
                if (!Controls.ContainsKey(control.ID))
                {
                    control.ParentControl = this;
                    Controls.Add(control.ID, control);
                }
                else
                    return GetControl<T>(control.ID);

                if (!control.Loaded)
                    control.LoadContent();
            }

            return control;            
		}

        void control_OnCallOrderChanged(int i, IControl control)
        {
            callOrderChanged = true;
        }

        /// <summary>
        /// Puts the controls in CallOrder, lowest first. The collection is kept, not replaced, as
        /// callers may hold it or lock on it.
        /// </summary>
        internal static void OrderByCallOrder(ControlCollection controls)
        {
            var ordered = controls.OrderBy(o => o.Value.CallOrder).ToList();
            controls.Clear();
            foreach (var pair in ordered) controls.Add(pair.Key, pair.Value);
        }
		
		public virtual T AddControl<T>(T control, bool loadContent) where T : IControl
        {
            if (foreachLooping)
            {
                addControls = true;
                if (toAdd == null)
                    toAdd = new List<IControl>();
                toAdd.Add(control);
                return control;
            }
            else
            {
                // Unlike the first overload this one loads before insertion, only when loadContent
                // is true, and returns the existing child on an ID clash.
                control.OnCallOrderChanged += control_OnCallOrderChanged;

                if (!control.Loaded)
                {
                    if (loadContent) control.LoadContent();
                }
                if (!Controls.ContainsKey(control.ID))
                {
                    control.ParentControl = this;
                    Controls.Add(control.ID, control);
                    return control;
                }
                else
                    return GetControl<T>(control.ID);
            }
		}
		
		public T AddControl<T>(string controlName, T control) where T:IControl
		{
            if (foreachLooping)
            {
                addControls = true;
                if (toAdd == null)
                    toAdd = new List<IControl>();
                toAdd.Add(control);
                return control;
            }
            else
            {
                control.OnCallOrderChanged += control_OnCallOrderChanged;
                if (!control.Loaded)
                {
                    control.LoadContent();
                }
                // A null or empty name falls back to the control's own ID, which the control
                // keeps.
                if (string.IsNullOrEmpty(controlName))
                {
                    controlName = control.ID;
                }
                if (!Controls.ContainsKey(controlName))
                {
                    if (!string.IsNullOrEmpty(controlName))
                        control.ID = controlName;
                    control.ParentControl = this;
                    Controls.Add(controlName, control);
                    return control;
                }
                else
                    return GetControl<T>(controlName);
			}
		}
		
        public T GetControl<T>(string controlName) where T: IControl
		{
			// Returns default(T) when the name is missing or the stored control is not a T.
			T retVal = default(T);
			if (Controls.ContainsKey(controlName))
				if (Controls[controlName] is T)
					retVal = (T)Controls[controlName];
			return retVal;
		}
		
		public virtual void RemoveControl(IControl control)
		{
			if (foreachLooping)
			{
				deleteControls = true;
				if (toDelete == null)
					toDelete = new List<IControl>();
				toDelete.Add(control);
			}
			else
			{
				// Removal is by the control's ID, so whatever control is stored under that ID
				// goes.
				Controls.Remove(control.ID);
			}
		}
		
		public IControl this[string controlName]
		{
			get
			{
				if (!Controls.ContainsKey(controlName))
					return null;
				return Controls[controlName];
			}
			// The setter replaces or adds without hooking call-order changes or loading content.
			set
			{
				if (Controls.ContainsKey(controlName))
				{
					value.ParentControl = this;
					Controls[controlName] = value;
				}
				else
				{
					value.ParentControl = this;
                    Controls.Add(controlName, value);
				}
            }
        }
        /// <summary>
        /// Has this object been Disposed of.
        /// </summary>
		public bool IsDisposed { get { return dispose; } } protected bool dispose;
        public virtual void Dispose()
        {
            // Guard makes a second Dispose a no-op.
            if (!dispose)
            {
                looping = true;
                for (loopingIndex = 0; loopingIndex < Controls.Count; loopingIndex++)
                {
                    // Children are disposed but stay in Controls.
                    Controls.Values.ElementAt(loopingIndex).Dispose();
                }
                looping = false;

                ParentControl = null;
                Tag = null;

                OnLoaded = null;
                OnEnabledChanged = null;
                OnVisibleChanged = null;

                dispose = true;
            }
        }
	}
}
