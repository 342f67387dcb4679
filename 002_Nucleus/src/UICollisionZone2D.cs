using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using Nucleus.UI;

namespace Nucleus
{
    /// <summary>
    /// A 2D region used for collision
    /// </summary>
    public class UICollisionZone2D
    {
        /// <summary>
        /// Delegate instance as the callback for press event
        /// </summary>
        private SetCollisionZone2D pressCallback;
        /// <summary>
        /// Delegate instance as the callback for release event
        /// </summary>
        private SetBoolCollisionZone2D releaseCallback;
        /// <summary>
        /// Delegate instance as the callback for press from a different zone event
        /// </summary>
        private SetCollisionZone2D outsideDownCallback;

        /// <summary>
        /// Delegate instance as the callback for touch drag started event
        /// </summary>
        private EventHandler<DragEventArgs> touchDragStartedCallback;
        /// <summary>
        /// Delegate instance as the callback for touch drag delta event
        /// </summary>
        private EventHandler<DragEventArgs> touchDragDeltaCallback;
        /// <summary>
        /// Delegate instance as the callback for touch drag completed event
        /// </summary>
        private EventHandler<DragEventArgs> touchDragCompletedCallback;

        /// <summary>
        /// Whether the control is being clicked
        /// </summary>
        protected bool clicking;

        /// <summary>
        /// Involved in firing press and release events
        /// </summary>
        protected bool fired;

        /// <summary>
        /// The collision area of the zone, outside which any mouse click won't perform as it "clicks" this zone.
        /// </summary>
        protected Rectangle area;

        /// <summary>
        /// Id of the touch currently in use.
        /// </summary>
        protected int? touchId;

        /// <summary>
        /// Constructor instance
        /// </summary>
        /// <param name="parent">A UIControl as the parent of this zone</param>
        /// <param name="area">The collision area</param>
        public UICollisionZone2D(UIControl parent, Rectangle area)
        {
            // Bounds and Position both write the same rectangle, so changing one moves the other;
            // there is no separate copy to keep in sync.
            this.Parent = parent;
            this.Bounds = area;

            // A zone starts neither fired nor clicking, so the first press inside it always raises
            // OnPress even when RepeatPressEvent is false.
            fired = false;
            clicking = false;
        }

        /// <summary>
        /// Parent UIControl instance which this zone belongs to
        /// </summary>
        public UIControl Parent { get; protected set; }

        public void RemoveAllEvents()
        {
            this.releaseCallback = null;
            pressCallback = null;
            outsideDownCallback = null;
            touchDragStartedCallback = null;
            touchDragDeltaCallback = null;
            touchDragCompletedCallback = null;
        }

        /// <summary>
        /// Controls whether the OnPress event should be constantly
        /// (per frame) triggered. Defaults to false.
        /// </summary>
        public bool RepeatPressEvent { get; set; }

        /// <summary>
        /// Event that triggers when a mouse button is pressed here (regardless whether
        /// a click or a sustained press).
        /// </summary>
        public event SetCollisionZone2D OnPress
        {
            add { this.pressCallback += value; }
            remove { this.pressCallback -= value; }
        }

        /// <summary>
        /// Event that triggers when mouse is released. This can happen when the mouse
        /// is released or is moved off the area: the flag is true when released over the
        /// area, false when moved away from it.
        /// </summary>
        public event SetBoolCollisionZone2D OnRelease
        {
            add { this.releaseCallback += value; }
            remove { this.releaseCallback -= value; }
        }

        /// <summary>
        /// Event that occurs when a mouse button is down on this zone
        /// and the just pressed point is not on this zone
        /// </summary>
        public event SetCollisionZone2D OnOutsideDown
        {
            add { this.outsideDownCallback += value; }
            remove { this.outsideDownCallback -= value; }
        }



        /// <summary>
        /// Occurs when a drag gesture is started.
        /// </summary>
        public event EventHandler<DragEventArgs> OnDragStarted
        {
            add
            {
                this.touchDragStartedCallback += value;
            }
            remove
            {
                this.touchDragStartedCallback -= value;
            }
        }

        /// <summary>
        /// Occurs after a drag gesture applies its delta (change) to the UIBase's position
        /// unless the gesture is canceled.
        /// </summary>
        public event EventHandler<DragEventArgs> OnDragDelta
        {
            add
            {
                this.touchDragDeltaCallback += value;
            }
            remove
            {
                this.touchDragDeltaCallback -= value;
            }
        }

        /// <summary>
        /// Occurs when the drag gesture is completed.
        /// </summary>
        public event EventHandler<DragEventArgs> OnDragCompleted
        {
            add
            {
                this.touchDragCompletedCallback += value;
            }
            remove
            {
                this.touchDragCompletedCallback -= value;
            }
        }

        /// <summary>
        /// The area of this collision zone
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                return this.area;
            }
            set
            {
                this.area = value;
            }
        }

        /// <summary>
        /// Position of the left top corner of the collision rectangle
        /// </summary>
        public Vector2 Position
        {
            get
            {
                return new Vector2(Bounds.X, Bounds.Y);
            }
            set
            {
                area.Location = new Point((int)value.X, (int)value.Y);
            }
        }

        /// <summary>
        /// Update based on mouse and touch input
        /// </summary>
        /// <param name="origin">The origin of drag gesture checking</param>
        public void Update(Vector2 origin)
        {
            // With no press, release, outside-down or drag handler attached, touches are not read.
            if (this.pressCallback == null
                && this.releaseCallback == null
                && this.outsideDownCallback == null
                && this.touchDragStartedCallback == null
                && this.touchDragDeltaCallback == null
                && this.touchDragCompletedCallback == null)
                return;

            TouchCollection touches = Core.Instance.InputManager.TouchCollection;
            for (int i = 0; i < touches.Count; i++)
            {
                TouchLocation t = touches[i];

                // Only the Pressed state counts as a click; Moved is passed as "pressing", and
                // Released is neither, which is what lets ProcessClick raise the release.
                clicking = t.State == TouchLocationState.Pressed;
                // Every touch in the collection goes through both handlers in turn, so with two
                // fingers down the shared fired flag can be set by one touch and cleared by the
                // other within the same frame.
                ProcessClick(t.Position, clicking, t.State == TouchLocationState.Moved);

                ProcessTouch(t, origin);
            }
        }



        /// <summary>
        /// Process the click and press events
        /// </summary>
        /// <param name="mouse">Click point</param>
        /// <param name="clicking">Whether the mouse is clicking</param>
        /// <param name="pressing">Whether the mouse is down</param>
        public virtual void ProcessClick(Vector2 mouse, bool clicking, bool pressing)
        {
            // The mouse delta is read here but no later step uses it.
            var delta = Core.Instance.InputManager.MousePositionDelta;

            // This single statement controls which zone the mouse should interact with when
            // multiple overlapping zones exist.
            if (Bounds.Contains((int)mouse.X, (int)mouse.Y))
            {
                // A touch that stays still in Pressed or Moved keeps the zone fired; only a
                // Released touch (neither flag set) inside the area ends the press with mouseOver
                // true.
                if (clicking || pressing)
                {
                    if (pressCallback != null)
                    {
                        // This ensures the press event is only fired once for each press until it is released.
                        if (fired)
                        {
                            // With RepeatPressEvent on, OnPress fires on every frame that reports
                            // Pressed or Moved, not only while the finger moves.
                            if(RepeatPressEvent)
                                pressCallback(this);
                        }
                        else
                        {
                            pressCallback(this);
                        }
                    }

                    // fired is set even when there is no press handler, so a release handler alone
                    // still receives its release.
                    fired = true;
                }
                // Reached in the same pass as the block above only when neither flag is set, so a
                // single call never raises both press and release.
                if (fired && !clicking && !pressing)
                {
                    fired = false;
                    if (releaseCallback != null) releaseCallback(this, true);
                }
            }
            else
            {
                bool justPressed = clicking;
                // A press that slides out of the area ends here with mouseOver false; fired is
                // cleared so a later Released touch outside does not raise a second release.
                if (fired)
                {
                    if (releaseCallback != null) releaseCallback(this, false);

                    fired = false;
                    // This assigns the parameter, not the clicking field, so the zone's clicking
                    // state is left as Update set it.
                    clicking = false;
                }
                // Raised when a new press starts outside the area, whether or not this zone
                // was pressed.
                if (justPressed && outsideDownCallback != null) outsideDownCallback(this);
            }
        }

        /// <summary>
        /// Process the drag gesture
        /// </summary>
        /// <param name="touch">Touch status</param>
        /// <param name="origin">The origin of drag gesture checking</param>
        /// <returns>Whether this zone has this touch</returns>
        public virtual bool ProcessTouch(TouchLocation touch, Vector2 origin)
        {
            Vector2 position = touch.Position;


            // Uses the float Contains overload on the raw position, while ProcessClick truncates
            // to int, so a point on a fractional edge can differ between the two checks.
            bool contains = area.Contains(position);
            bool handled = false;

            switch (touch.State)
            {
                case TouchLocationState.Pressed:
                    if (contains)
                    {
                        // The zone claims the touch that started inside it; later Moved and
                        // Released events follow that id even after the finger leaves the area.
                        touchId = touch.Id;

                        handled = true;

                        if (this.touchDragStartedCallback != null)
                        {
                            // The start argument is the touch position relative to origin: a touch
                            // at (120, 80) with origin (100, 50) gives (20, 30).
                            this.touchDragStartedCallback(this,
                                new DragEventArgs(position.X - origin.X, position.Y - origin.Y));
                        }
                    }
                    break;

                case TouchLocationState.Moved:
                    if (touchId.HasValue && touchId.Value == touch.Id)
                    {
                        TouchLocation previousTouch;
                        // The return value is ignored; if no previous location exists the default
                        // TouchLocation has position (0, 0), so the delta equals the current
                        // position.
                        touch.TryGetPreviousLocation(out previousTouch);
                        Vector2 previousPosition = previousTouch.Position;

                        if (this.touchDragDeltaCallback != null)
                        {
                            // Delta is the move since the previous frame, not since the press:
                            // from (120, 80) to (125, 78) gives (5, -2).
                            this.touchDragDeltaCallback(this, new DragEventArgs(position - previousPosition));
                        }

                        handled = true;
                    }
                    break;

                case TouchLocationState.Released:
                    if (touchId.HasValue && touchId.Value == touch.Id)
                    {
                        TouchLocation previousTouch;
                        touch.TryGetPreviousLocation(out previousTouch);
                        Vector2 previousPosition = previousTouch.Position;

                        if (this.touchDragCompletedCallback != null)
                        {
                            // The completed event carries only the last frame's movement, not the
                            // total drag distance.
                            this.touchDragCompletedCallback(this, new DragEventArgs(position - previousPosition));
                        }

                        // Cleared so a later Moved or Released event from another touch that
                        // reuses the id is not taken as this drag.
                        touchId = null;
                        handled = true;
                    }
                    break;
            }

            return handled;
        }
    }
}
