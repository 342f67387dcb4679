namespace Nucleus.Editor
{
    /// <summary>
    /// A variable held by an editor database.
    /// </summary>
    public interface IEditorVariable
    {
    }
}
