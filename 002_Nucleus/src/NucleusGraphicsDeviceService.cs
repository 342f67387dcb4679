using System;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
    /// <summary>
    /// Serves an existing GraphicsDevice as an IGraphicsDeviceService, for a Core built from a
    /// device alone. The device's reset and disposing events are passed on.
    /// </summary>
    public class NucleusGraphicsDeviceService : IGraphicsDeviceService
    {
        public GraphicsDevice GraphicsDevice { get; protected set; }

        public event EventHandler<EventArgs> DeviceCreated;
        public event EventHandler<EventArgs> DeviceDisposing;
        public event EventHandler<EventArgs> DeviceReset;
        public event EventHandler<EventArgs> DeviceResetting;

        public NucleusGraphicsDeviceService(GraphicsDevice device)
        {
            GraphicsDevice = device;
            device.DeviceReset += (s, e) => { if (DeviceReset != null) DeviceReset(this, e); };
            device.DeviceResetting += (s, e) => { if (DeviceResetting != null) DeviceResetting(this, e); };
            device.Disposing += (s, e) => { if (DeviceDisposing != null) DeviceDisposing(this, e); };
        }
    }
}
