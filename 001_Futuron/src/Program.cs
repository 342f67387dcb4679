using Microsoft.Xna.Framework.Input.Touch;

namespace Futuron
{
    /// <summary>
    /// Starts the game. A mouse click stands for a tap on the phone's screen.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (FuturonGame game = new FuturonGame())
            {
                TouchPanel.EnableMouseTouchPoint = true;
                TouchPanel.EnableMouseGestures = true;
                game.Components.Add(new MouseTouchPanel(game));
                game.Run();
            }
        }
    }
}
