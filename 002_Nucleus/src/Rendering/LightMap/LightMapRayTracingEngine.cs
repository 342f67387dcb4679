using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering.LightMap
{
    /// <summary>
    /// Bakes a light map texel by texel on the CPU through the worker, shading each texel with the
    /// effect passed to Start.
    /// </summary>
    public class LightMapRayTracingEngine
    {
        protected Effect ClearRayTrace;
        protected Effect RayTrace;
        public ILightMapRayTracingWorker Worker;

        public ISoftwareEffect Effect;
        public LightMapRayTracingEngine()
        {
            Worker = new CPULightMapRayTracingWorker();
            ClearRayTrace = Core.Instance.ContentManager.Load<Effect>(@"shaders\RayTracingClear");
            RayTrace = Core.Instance.ContentManager.Load<Effect>(@"shaders\RayTracing");
        }

        /// <summary>
        /// Call this before RayTraceLightMap. It sets the effect and prepares the worker data that
        /// the trace reads.
        /// </summary>
        public void Start(int resolution, Matrix world, NucleusModel nucleus, int mesh,ISoftwareEffect fx)
        {
            Effect = fx;
            Worker.Start(resolution, world, nucleus, mesh);
        }

        public Color[] RayTraceLightMap()
        {
            Vector4[] returnvalues;
            Vector4[] worldpos;
            Worker.GetData(out returnvalues, out worldpos);

            // One colour per texel, with z as the row. With resolution 64, x 3 and z 2 land at 3 +
            // 2 * 64 = 131.
            Color[] colors = new Color[Worker.LightMapResolution * Worker.LightMapResolution];
            List<ILight> lights = Worker.Lights;
            for (int x = 0; x < Worker.LightMapResolution; x++)
            {
                for (int z = 0; z < Worker.LightMapResolution; z++)
                {
                    int index = x + z * Worker.LightMapResolution;
                    Vector4 worldPosition = worldpos[index];
                    // A zero world position marks a texel the mesh does not cover. It keeps the
                    // default colour.
                    if (worldPosition != Vector4.Zero)
                    {
                        Vector3 samplePosition = Vector3Util.FromVector4(worldPosition);
                        Vector3 oldpos = samplePosition;//variable is needed because otherwise tousands of ray-intersections occur where the light has not been computed yet due to the position adjusting

                        Vector4 norm = returnvalues[index];
                        Vector3 n = Vector3Util.FromVector4(norm);
                        samplePosition += n;// move it along the normal a bit so Z prevents self-collision

                        // compute diffuse lighting for all lights
                        for (int k = 0; k < lights.Count; k++)
                        {
                            ILight l = lights[k];
                            Ray ray = new Ray();
                            Vector3 lPosition = new Vector3(), pp;

                            // Only point lights set up a ray in this loop.
                            if (l is IPointLight)
                            {
                                IPointLight pl = (IPointLight)l;
                                lPosition = pl.Position;
                                pp = Vector3Util.Direction(samplePosition, lPosition);
                                ray = new Ray(samplePosition, pp);
                            }

                            float? rayIntersection;
                            
                            // A light adds to the texel only when nothing lies between the texel
                            // and the light. Each light's colour is summed into the texel, and
                            // shading uses the position before the normal offset.
                            if (!Worker.ShootRay(ray, out rayIntersection) ||
                                rayIntersection >= Vector3.Distance(samplePosition, lPosition))
                            {
                                Color color = Effect.PixelShader(oldpos, new Vector2(x, z), n);
                                Color cold = colors[index];
                                colors[index] = ColorUtil.Add(cold, color);

                            }

                        }
                        
                    }
                }
            }
            return colors;
        }
    }
}
