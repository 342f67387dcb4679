#region File Description
//-----------------------------------------------------------------------------
// IUIControl
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion
namespace Nucleus.UI
{
    /// <summary>
    /// UI control
    /// </summary>
    public interface IUIControl : ICustomDrawingSprite , I2D
    {
        /// <summary>
        /// Gets or Set the Origin
        /// </summary>
        Vector2 Origin
        { get; set; }
        /// <summary>
        /// Gets or Set the Scale
        /// </summary>
        Vector2 Scale
        { get; set; }
        /// <summary>
        /// Gets or Set the Real Size
        /// </summary>
        Vector2 RealSize
        { get; set; }
        /// <summary>
        /// Gets or Set the Current Size
        /// </summary>
        Vector2 CurrentSize
        { get; set; }
        /// <summary>
        /// Gets Current Mouse State for this control
        /// </summary>
        ButtonState CurrentState
        { get; }
        /// <summary>
        /// Gets Previous Mouse State for this control
        /// </summary>
        ButtonState PreviousState
        { get; }
        /// <summary>
        /// Gets or Sets the Mouse Collition for this control
        /// </summary>
        UICollisionZone2D Collision
        { get; set; }
        /// <summary>
        /// Control ID
        /// </summary>
        string ID
        { get; set; }
        /// <summary>
        /// Specifies if this control is pressed
        /// </summary>
        bool IsPressed
        { get; }
        /// <summary>
        /// Specifies if this control is being pressed
        /// </summary>
        bool IsPress
        { get; }
        /// <summary>
        /// Gets the bounds of this control
        /// </summary>
        Rectangle Bounds
        { get; }
        /// <summary>
        /// Gets or Sets the Upper limit for Mouse-Clicks for this control
        /// </summary>
        float Top
        { get; set; }
        /// <summary>
        /// Gets or Sets the Left limit for Mouse-Clicks for this control
        /// </summary>
        float Left
        { get; set; }
        /// <summary>
        /// Gets or Sets the Right limit for Mouse-Clicks for this control
        /// </summary>
        float Right
        { get; set; }
        /// <summary>
        /// Gets or Sets the Lower limit for Mouse-Clicks for this control
        /// </summary>
        float Bottom
        { get; set; }
        /// <summary>
        /// Gets or Sets the Height
        /// </summary>
        float Height
        { get; set; }
        /// <summary>
        /// Gets or Sets the Width
        /// </summary>
        float Width
        { get; set; }
        /// <summary>
        /// Update each frame
        /// </summary>
        void Update();
        /// <summary>
        /// Render the Control
        /// </summary>
        void Draw();
    }
}
