#region File Description
//-----------------------------------------------------------------------------
// IRenderManager2D
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion
namespace Nucleus.Rendering
{
    /// <summary>
    ///     2D Render Manager
    ///     This Interface define the 2D Render Manager
    /// </summary>
    public interface IRenderManager2D : IEngineManager
    {
        #region Fields & Properties
        /// <summary>
        /// Color of the backbuffer
        /// </summary>
        Color BackbufferColor { get; set; }

        /// <summary>
        ///     Multiply Resolution factor for pixel to pixel reference                        
        /// </summary>
        Vector2 CustomResolutionFactor { get; }


        /// <summary>
        ///     Inverse of the multiply resolution factor for pixel to pixel reference
        /// </summary>
        Vector2 InverseCustomResolutionFactor { get; }
        
        /// <summary>
        ///     Black stripes position inside current screen bounds
        /// </summary>
        Point BlackStripesPosition { get; }
        
        /// <summary>
        ///     2D Cameras Origin
        /// </summary>
        Vector2 Origin { get; }
        #endregion
        #region Main Methods
        /// <summary>
        ///       Starts 2D rendering (you can use a specified control that can create a new render target or an effect for that control, for example shadow)
        /// </summary>
        /// <param name="control"></param>
        /// <returns>True if control should be drawn</returns>
        void StartDraw();
        /// <summary>
        /// The control overload returns whether the control should be drawn, and may set up a
        /// render target or effect for that control; pair each call with EndDraw(control) so that
        /// setup is closed for the same control.
        /// </summary>
        bool StartDraw(IControl control);

        /// <summary>
        ///     End 2D rendering
        /// </summary>
        void EndDraw(IControl control);
        /// <summary>
        /// Closes the parameterless StartDraw; the two overload pairs are not interchangeable, so
        /// end with the overload that matches the one used to start.
        /// </summary>
        void EndDraw();
        #endregion
        #region Properties
        /// <summary>
        /// Get Screen Size
        /// </summary>
        Rectangle ScreenBounds
        { get; }

        /// <summary>
        /// Get the 2D Drawer
        /// </summary>
        IDrawer2D Drawer
        { get; }

        /// <summary>
        /// Get Render Action
        /// </summary>
        RenderAction RenderAction
        { get; }
        #endregion
        #region Addtional Methods
        /// <summary>
        ///         Apply custom resolution for the render manager
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        void ApplyCustomResolution(int width, int height, bool keepRatio);

        /// <summary>
        /// Begin scissor testing
        /// </summary>
        /// <param name="scissor"></param>
        void BeginScissorTesting(Rectangle scissor);

        /// <summary>
        /// Ends the scissor testing
        /// </summary>
        void EndScissorTesting();
        #endregion
    }
}
