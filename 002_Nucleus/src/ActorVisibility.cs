/*
 * Three visibility states; IActor exposes one through its Visiblity property.
 */
namespace Nucleus
{
    public enum ActorVisibility
    {
        Invisible,
        Visible,
        EditorVisible
    }
}
