// Stand-in for the phone's touch screen. MonoGame's DesktopGL window does not turn the mouse into
// touch points, although TouchPanel.EnableMouseTouchPoint exists: this component does, while that
// flag is set, by handing each press, move and release of the left button to MonoGame's own
// TouchPanel (whose event entry is internal, so it is reached by reflection). TouchPanel then
// gives touches and gestures (tap, double tap, drag) as on the phone.
using System;
using System.Reflection;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.Input.Touch
{
    public class MouseTouchPanel : GameComponent
    {
        private static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        private bool pressed;
        private Point last;

        public MouseTouchPanel(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (!TouchPanel.EnableMouseTouchPoint)
                return;

            // The phone's touch panel reports the screen's size; MonoGame's leaves it at zero.
            if (TouchPanel.DisplayWidth == 0)
            {
                TouchPanel.DisplayWidth = Game.GraphicsDevice.PresentationParameters.BackBufferWidth;
                TouchPanel.DisplayHeight = Game.GraphicsDevice.PresentationParameters.BackBufferHeight;
            }

            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed;
            if (down && !pressed)
                Add(TouchLocationState.Pressed, mouse.Position);
            else if (down && mouse.Position != last)
                Add(TouchLocationState.Moved, mouse.Position);
            else if (!down && pressed)
                Add(TouchLocationState.Released, mouse.Position);
            pressed = down;
            last = mouse.Position;
        }

        private static void Add(TouchLocationState state, Point position)
        {
            addEvent.Invoke(null, new object[] { 1, state, new Vector2(position.X, position.Y) });
        }
    }
}
