/*
 * Runs a grid menu whose items are child controls placed at integer (x, y) cells. AddControl
 * records each cell in the control's Tag and grows the grid bounds. Every Update reads arrow keys,
 * D-pad and left stick, and repeats a held direction after a delay. It moves and wraps the
 * selected cell, then updates each child and lets mouse movement over an item move the selection
 * to it. Enter, A or a click on the selected item calls Selected, and MenuAnimation hears which
 * items are selected or not.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Point = Microsoft.Xna.Framework.Point;

namespace Nucleus
{
    public class MenuSystem : BaseControl
    {
        /// <summary>
        /// Both values are milliseconds: a direction held past 300 starts repeating, then repeats
        /// every time more than 50 have built up. At 16 ms per frame the first repeat comes at
        /// frame 22: holding passes 300 at frame 19 (304), and the roll time reaches 64 three
        /// frames later.
        /// </summary>
        protected int TimeToStartRolling = 300;
        protected int TimeFromRolling = 50;
        private int selectedX;
        private int selectedY;
        private int maxX;
        private int maxY;
        private int timeHolding;
        private int timeSinceRoll;
        public int SelectedX { get { return selectedX; } }
        public int SelectedY { get { return selectedY; } }
        public IMenuAnimation MenuAnimation { get; set; }
        public MenuSystem()
        {
        }

        /// <summary>
        /// The Tag carries the cell used for all selection checks later. maxX and maxY only grow,
        /// so cells with no control are still reachable by the cursor.
        /// </summary>
        public void AddControl(IControl control, int x, int y)
        {
            control.Tag = new Point(x, y);
            maxX = System.Math.Max(maxX, x);
            maxY = System.Math.Max(maxY, y);
            AddControl(control);
        }

        /// <summary>
        /// Called with the activated control; the base does nothing, so subclasses react here.
        /// </summary>
        public virtual void Selected(IControl control)
        {
        }

        public override void Update()
        {
            IInputManager inputManager = Core.Instance.InputManager;

            // The Press checks give one step per press. The Down checks below give the held state
            // that feeds auto-repeat.
            bool keyDown = inputManager.IsKeyPress(Keys.Down) || inputManager.IsButtonPress(Buttons.DPadDown)
                    || inputManager.IsButtonPress(Buttons.LeftThumbstickDown);
            bool keyUp = inputManager.IsKeyPress(Keys.Up) || inputManager.IsButtonPress(Buttons.DPadUp)
                || inputManager.IsButtonPress(Buttons.LeftThumbstickUp);
            bool keyLeft = inputManager.IsKeyPress(Keys.Left) || inputManager.IsButtonPress(Buttons.DPadLeft)
                || inputManager.IsButtonPress(Buttons.LeftThumbstickLeft);
            bool keyRight = inputManager.IsKeyPress(Keys.Right) || inputManager.IsButtonPress(Buttons.DPadRight)
                || inputManager.IsButtonPress(Buttons.LeftThumbstickRight);

            bool keyDown2 = inputManager.IsKeyDown(Keys.Down) || inputManager.IsButtonDown(Buttons.DPadDown)
                    || inputManager.IsButtonDown(Buttons.LeftThumbstickDown);
            bool keyUp2 = inputManager.IsKeyDown(Keys.Up) || inputManager.IsButtonDown(Buttons.DPadUp)
                || inputManager.IsButtonDown(Buttons.LeftThumbstickUp);
            bool keyLeft2 = inputManager.IsKeyDown(Keys.Left) || inputManager.IsButtonDown(Buttons.DPadLeft)
                || inputManager.IsButtonDown(Buttons.LeftThumbstickLeft);
            bool keyRight2 = inputManager.IsKeyDown(Keys.Right) || inputManager.IsButtonDown(Buttons.DPadRight)
                || inputManager.IsButtonDown(Buttons.LeftThumbstickRight);

            if (keyDown2 || keyUp2 || keyLeft2 || keyRight2)
            {
                timeHolding += Core.Instance.GameTime.ElapsedGameTime.Milliseconds;
                if (timeHolding > TimeToStartRolling)
                {
                    timeSinceRoll += Core.Instance.GameTime.ElapsedGameTime.Milliseconds;
                    if (timeSinceRoll > (TimeFromRolling))
                    {
                        // On a repeat tick the held state replaces the single-press flags for this
                        // frame only, and the roll timer restarts.
                        keyDown = keyDown2;
                        keyUp = keyUp2;
                        keyLeft = keyLeft2;
                        keyRight = keyRight2;
                        timeSinceRoll = 0;
                    }
                }
            }
            else
            {
                // Letting go of every direction resets both timers, so the next hold waits the
                // full delay again.
                timeSinceRoll = 0;
                timeHolding = 0;
            }

            // Vertical moves wrap around at both ends; if down and up are both set, down wins. The
            // horizontal block below works the same way, with left winning.
            if (keyDown)
            {
                selectedY++;
                if (selectedY > maxY)
                {
                    selectedY = 0;
                }
            }
            else if (keyUp)
            {
                selectedY--;
                if (selectedY < 0)
                {
                    selectedY = maxY;
                }
            }

            if (keyLeft)
            {
                selectedX--;
                if (selectedX < 0)
                {
                    selectedX = maxX;
                }
            }
            else if (keyRight)
            {
                selectedX++;
                if (selectedX > maxX)
                {
                    selectedX = 0;
                }
            }
            selectedX = IntUtil.Clamp(selectedX, 0, maxX);
            selectedY = IntUtil.Clamp(selectedY, 0, maxY);

            bool enter = inputManager.IsKeyPress(Keys.Enter) || inputManager.IsButtonPress(Buttons.A);

            // Puts the mouse in world space through the 2D camera's inverse, so it compares with
            // world-space bounds.
            Vector2 pos = inputManager.MousePosition;
            ICamera2D camera2D = Core.Instance.CameraManager.Camera2D;
            if (camera2D != null)
                pos = Vector2.Transform(pos, camera2D.InverseWorld);
            Vector2 deltaPos = inputManager.MousePositionDelta;
            // The pointer takes over the selection only when it moved this frame, so a still mouse
            // does not undo keyboard moves.
            bool hasMoved = deltaPos.X != 0 || deltaPos.Y != 0;
            Rectangle posR = RectangleUtil.FromVector2(pos, 1, 1);

            bool mouseClick = inputManager.IsMouseButtonPress(MouseHandlerButton.LeftButton);

            for (int i = 0; i < Controls.Values.Count; i++)
            {
                IControl control = Controls.Values.ElementAt(i);
                
                // Every child is updated, including those without a grid cell.
                control.Update();

                // Only controls added with a cell take part in selection.
                if ((control.Tag is Point))
                {
                    Point point = (Point)control.Tag;

                    bool found = false;
                    if (control is ISprite)
                    {
                        ISprite menuItem = (ISprite)control;
                        Rectangle posR2 = posR;
                        // A sprite using a camera is tested in its own camera's space if it has
                        // one, otherwise in the main camera's space. A sprite not using a camera
                        // is tested against the raw screen position when a main camera exists.
                        if (menuItem.UseCamera)
                        {
                            if (menuItem.CustomCamera != null)
                            {
                                Vector2 mousePos2 = Vector2.Transform(Core.Instance.InputManager.MousePosition,
                                                                      menuItem.CustomCamera.InverseWorld);
                                posR2 = RectangleUtil.FromVector2(mousePos2, 1, 1);
                            }
                        }
                        else
                        {
                            if (camera2D != null)
                            {
                                Vector2 mousePos2 = Core.Instance.InputManager.MousePosition;
                                posR2 = RectangleUtil.FromVector2(mousePos2, 1, 1);
                            }
                        }
                        Rectangle menuItemBounds = menuItem.Bounds;
                        // Contains on a 1x1 rectangle is true only when the pointer pixel lies
                        // fully inside the item.
                        if (menuItemBounds.Contains(posR2))
                        {
                            if (hasMoved)
                            {
                                selectedX = point.X;
                                selectedY = point.Y;
                            }

                            found = true;
                        }
                    }
                    else if (control is I2D)
                    {
                        I2D menuItem = (I2D)control;

                        if (menuItem.Bounds.Intersects(posR))
                        {
                            if (hasMoved)
                            {
                                selectedX = point.X;
                                selectedY = point.Y;
                            }

                            found = true;
                        }
                    }

                    // The mouse may have moved the selection earlier in this loop, so controls
                    // already visited were compared against the previous cell.
                    if (point.X == selectedX && point.Y == selectedY)
                    {
                        // Enter or A activates the selected item wherever the pointer is. A click
                        // activates it only when the pointer is over that same item.
                        if (enter)
                            Selected(control);
                        else
                        {
                            if (mouseClick && found)
                                Selected(control);
                        }

                        if (MenuAnimation != null)
                            MenuAnimation.UpdateSelected(control);
                    }
                    else
                    {
                        if (MenuAnimation != null)
                            MenuAnimation.UpdateNotSelected(control);
                    }
                }
            }
        }
    }
}
