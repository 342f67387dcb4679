namespace Nucleus.Rendering
{
    /// <summary>
    /// Interface for a PostProcessor manager that contains a list of PostProcessors for rendering in the RenderManager.
    /// Used for setting up the post processing lists and state.
    /// </summary>
    public interface IPostProcessorManager : IIrisManager
    {
        bool NeedsNormal { get; }
        bool RenderToTarget { get; }
        /// <summary>
        /// Processors are added and removed by reference through these methods, since no list is
        /// exposed.
        /// </summary>
        void AddPostProcessor(IPostProcessor processor);
        void RemovePostProcessor(IPostProcessor processor);
        void Draw(IIrisRenderManager render, ICamera3D camera);
    }
}
