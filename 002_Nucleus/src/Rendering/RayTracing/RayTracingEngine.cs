/*
 * Renders a frame by casting one ray per pixel through the camera and coloring each pixel by
 * whether it hits scene geometry. The constructor sizes a viewport to the resolution and
 * initializes a CPU worker, which holds the scene. Draw drives the worker's begin call, its
 * per-pixel test and its end call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Rendering.RayTracing {
    public class RayTracingEngine {
        public Point Resolution { get; protected set; }
        public Viewport Viewport { get { return viewport; } }
        protected Viewport viewport;
        public IRayTracingWorker Worker;

        public RayTracingEngine(Point res) {
            this.Resolution = res;

            viewport = new Viewport(0, 0, res.X, res.Y);

            this.Worker = new CPURayTracingWorker();
            this.Worker.Initialize(res);
        }

        public void Draw(Matrix view, Matrix projection) {
            Worker.BeginDraw(Color.Black);

            for(int x = 0; x < Resolution.X; x++) {
                for(int y = 0; y < Resolution.Y; y++) {
                    Point pixel = new Point(x, y);

                    // Unprojecting the pixel at depth 0 and depth 1 gives points on the near and
                    // far planes. The ray starts at the near point and is aimed by
                    // Vector3Util.Direction between the two.
                    Vector3 nearSource = viewport.Unproject(new Vector3(x, y, 0f),
                            projection, view, Matrix.Identity);
                    Vector3 farSource = viewport.Unproject(new Vector3(x, y, 1f),
                        projection, view, Matrix.Identity);
                    Vector3 dir = Vector3Util.Direction(nearSource, farSource);

                    Ray ray = new Ray(nearSource, dir);

                    float? t;
                    NucleusModelData model;
                    Worker.RayTest(ref ray, out t, out model);

                    // Misses keep the black background, and every hit is painted green regardless
                    // of model or distance.
                    if(t == null)
                        Worker.PixelFree(ref pixel);
                    else {
                        Color color = Color.Green;
                        Worker.PixelTaken(ref pixel, ref color);
                    }
                }
            }

            Worker.EndDraw();
        }
    }
}
