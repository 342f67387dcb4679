namespace Nucleus
{
    /// <summary>
    /// Event delegate for a movement of the Mouse in the screen.
    /// </summary>
    /// <param name="dx">Difference in X coordinates from the last mouse position.</param>
    /// <param name="dy">Difference in Y coordinates from the last mouse position.</param>
    public delegate void MouseMoveEventHandler(int dx, int dy);

    /// <summary>
    /// Event delegate for a rotation of the mouse scrool wheel.
    /// </summary>
    /// <param name="dw"></param>
    public delegate void MouseScrollEventHandler(int dw);
}
