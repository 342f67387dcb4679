namespace Nucleus.Editor
{
  /// <summary>
  /// The level editor manager. It manages a level editor system at runtime within the game.
  /// </summary>
  public class NEditorManager : BaseControl, IEditorManager
  {
    /// <summary>
    /// Only stores the flag; this class does nothing with it.
    /// </summary>
    public bool EditorEnabled { get; set; }

    public NEditorManager()
    { }

    #region IResetable Members

    public void Reset()
    {
    }

    #endregion
  }
}
