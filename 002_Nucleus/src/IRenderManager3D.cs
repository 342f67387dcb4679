using Microsoft.Xna.Framework;

using Nucleus.Rendering;

using Microsoft.Xna.Framework.Graphics;
namespace Nucleus
{
    /// <summary>
    /// Only responsible for rendering setup. Does not implement any rendering logical frame.
    /// Handles color picking and shape drawing helper.
    /// </summary>
    public interface IRenderManager3D : IEngineManager
    {
        RenderAction RenderAction { get; }
        /// <summary>
        /// Gets both the previous and the new visibility, so the renderer can act on the change
        /// itself.
        /// </summary>
        void SwitchStatus(IActor actor, ActorVisibility lastState, ActorVisibility current);
        /// <summary>
        /// StartDraw and EndDraw each have a plain and an IControl overload, so a begin and end can
        /// be scoped to one control.
        /// </summary>
        void StartDraw();
        void StartDraw(IControl control);
        void EndDraw(IControl control);
        void EndDraw();

        ShapeDrawer ShapeDrawer { get; }

        PickingManager_Color PickingManager { get; }

        /// <summary>
        /// Use to submit new lights for rendering
        /// </summary>
        void SubmitLight(object light);
        /// <summary>
        /// Use to remove a light that you have previously submitted
        /// </summary>
        void RemoveLight(object light);

        void ApplyOptions(RenderingOptions options);

        /// <summary>
        /// Use to remove an actor from rendering
        /// </summary>
        void RemoveActor(IActor actor);
    }
}
