namespace Nucleus.Editor
{
    /// <summary>
    /// A variable held by the editor's database.
    /// </summary>
    public interface IEditorVariable
    {
    }
}
