namespace Nucleus
{
    /// <summary>
    /// The data file a game logic manager reads and saves.
    /// </summary>
    public class GameLogicFile
    {
    }
}
