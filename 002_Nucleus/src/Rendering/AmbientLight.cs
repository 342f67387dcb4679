/*
 * Holds a light's intensity, color and picking tag; a new instance starts at intensity 0.2 with
 * white color (Vector3.One).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering {
    public class AmbientLight : ILight {
        public float Intensity { get; set; }
        public Vector3 Color { get; set; }
        public object PickingTag { get; set; }

        public AmbientLight() {
            Intensity = 0.2f;
            Color = Vector3.One;
        }

    }
}
