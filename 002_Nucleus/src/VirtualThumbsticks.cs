using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Nucleus
{
    /// <summary>
    /// Each half of the screen drives one stick; the first touch on a side fixes that stick's
    /// center until the finger lifts.
    /// </summary>
    public class VirtualThumbsticks : BaseControl
    {
        /// <summary>
        /// Drag distance in pixels that counts as full deflection.
        /// </summary>
        const float MaxThumbstickDistance = 60;

        /// <summary>
        /// Static, so every instance tracks the same touches; -1 means no touch owns that side.
        /// </summary>
        static int leftId = -1;
        static int rightId = -1;
        static Vector2 leftPosition;
        static Vector2 rightPosition;

        /// <summary>
        /// Gets the screen position of the left thumbstick center,
        /// or null if it is not currently active.
        /// </summary>
        public Vector2? LeftThumbstickCenter { get; private set; }

        /// <summary>
        /// Gets the screen position of the right thumbstick center,
        /// or null if it is not currently active.
        /// </summary>
        public Vector2? RightThumbstickCenter { get; private set; }

        /// <summary>
        /// Gets the positional value of the left thumbstick,
        /// or Vector2.Zero if it is not currently active.
        /// </summary>
        public Vector2 LeftThumbstick
        {
            get
            {
                if (LeftThumbstickCenter == null)
                    return Vector2.Zero;

                // A 30-pixel drag gives 0.5; beyond 60 pixels the result is clamped to length 1.
                var result = (leftPosition - LeftThumbstickCenter.Value) / MaxThumbstickDistance;
                if (result.LengthSquared() > 1)
                    result.Normalize();
                return result;
            }
        }

        /// <summary>
        /// Gets the positional value of the right thumbstick,
        /// or Vector2.Zero if it is not currently active.
        /// </summary>
        public Vector2 RightThumbstick
        {
            get
            {
                if (RightThumbstickCenter == null)
                    return Vector2.Zero;

                var result = (rightPosition - RightThumbstickCenter.Value) / MaxThumbstickDistance;
                if (result.LengthSquared() > 1)
                    result.Normalize();
                return result;
            }
        }

        public override void Update()
        {
            TouchLocation? leftTouch = null;
            TouchLocation? rightTouch = null;

            foreach (var tl in InputManager.TouchCollection)
            {
                if (tl.Id == leftId)
                    leftTouch = tl;
                else if (tl.Id == rightId)
                    rightTouch = tl;
                else
                {
                    // It's a new touch - decide which side of the screen it's on, and
                    // move it in to that thumbstick.
                    TouchLocation original;
                    // Uses the touch's earlier position when there is one, so the side is chosen
                    // where the finger landed rather than where it has moved.
                    if (!tl.TryGetPreviousLocation(out original))
                        original = tl;
                    // A new touch is taken only while that side is free; other new touches are
                    // ignored.
                    if (leftId == -1 && original.Position.X < TouchPanel.DisplayWidth / 2)
                        leftTouch = original;
                    else if (rightId == -1 && original.Position.X >= TouchPanel.DisplayWidth / 2)
                        rightTouch = original;
                }
            }

            if (leftTouch != null)
            {
                // The center is only set on the first frame, so later frames measure drag from it.
                if (LeftThumbstickCenter == null)
                    LeftThumbstickCenter = leftTouch.Value.Position;
                leftPosition = leftTouch.Value.Position;
                leftId = leftTouch.Value.Id;
            }
            else
            {
                // The stick resets as soon as its tracked touch is gone from the collection.
                LeftThumbstickCenter = null;
                leftId = -1;
            }

            if (rightTouch != null)
            {
                if (RightThumbstickCenter == null)
                    RightThumbstickCenter = rightTouch.Value.Position;
                rightPosition = rightTouch.Value.Position;
                rightId = rightTouch.Value.Id;
            }
            else
            {
                RightThumbstickCenter = null;
                rightId = -1;
            }
        }
    }
}
