/*
 * Lists the rendering paths: None, Basic, Software, ForwardDX9 and DeferredDX9.
 */
namespace Nucleus
{
    public enum RenderingType
    {
        None,
        Basic,
        Software,
        ForwardDX9,
        DeferredDX9
    }
}
