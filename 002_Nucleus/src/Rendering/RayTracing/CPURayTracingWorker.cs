/*
 * Traces rays against triangle meshes on the CPU and paints the hits into a color buffer that is
 * shown as a full-screen texture. Initialize allocates the texture and buffer, then snapshots the
 * scene once. It does this by walking the control tree for actors with models, gathering their
 * position data, and taking the current light list. A frame runs BeginDraw to fill the background,
 * then RayTest and either PixelTaken or PixelFree for each pixel, then EndDraw to upload and draw
 * the buffer. Actors added after Initialize are not in the scene until GetScene runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime;

namespace Nucleus.Rendering.RayTracing {
    public class CPURayTracingWorker : IRayTracingWorker {
        public Point Resolution { get { return resolution; } }
        public Texture2D ScreenTarget { get { return screenTarget; } }
        public Color[] Data { get { return data; } }
        public CPURayTraceScene Scene { get { return scene; } }

        protected Point resolution;
        protected Texture2D screenTarget;
        protected CPURayTraceScene scene;
        protected Color[] data;

        public void Initialize(Point resolution) {
            this.resolution = resolution;
            this.screenTarget = new Texture2D(Core.Instance.GraphicsDevice, resolution.X, resolution.Y);
            // One color per pixel, row-major, matching the texture size.
            this.data = new Color[resolution.X * resolution.Y];

            scene =  GetScene();
        }        

        public static CPURayTraceScene GetScene() {
            CPURayTraceScene scene = new CPURayTraceScene();

            List<NucleusModelData> modelDatas = new List<NucleusModelData>();

            for(int i = 0; i < Core.Instance.ControlManager.Controls.Count; i++) {
                LoopMakeData(Core.Instance.ControlManager.Controls.ElementAt(i).Value, modelDatas);
            }

            scene.Models = modelDatas;
            scene.Lights = Core.Instance.IrisRenderManager.ObjectManager.Lights;

            return scene;
        }

        /// <summary>
        /// Depth-first: children are visited whether or not the control itself is an actor.
        /// </summary>
        protected static void LoopMakeData(IControl control, List<NucleusModelData> modelData) {

            if(control is IActor) {
                IActor actor = (IActor)control;

                NucleusModel nModel = null;
                // A NucleusModel held in Model takes precedence over the NucleusModel property.
                if(actor.Model is NucleusModel)
                    nModel = (NucleusModel)actor.Model;
                else if(actor.NucleusModel != null) {
                    nModel = actor.NucleusModel;
                }

                if(nModel != null) {
                    // Only position data is requested, which is all RayTest reads.
                    NucleusModelData data = NucleusModelProcessor.GetNucleusModelData(nModel, NucleusModelExtractData.Position, false, false);
                    modelData.Add(data);
                }
            }
            
            for(int i = 0; i < control.Controls.Count; i++) {
                IControl child = control.Controls.ElementAt(i).Value;
                LoopMakeData(child, modelData);
            }
        }

        public void BeginDraw(Color backColor) {
            for(int i = 0; i < data.Length; i++) {
                data[i] = backColor;
            }
        }

        /// <summary>
        /// Brute-force nearest hit: every triangle of each mesh whose bounding box the ray hits is
        /// tested, keeping the smallest distance and its model. t is null when no triangle is hit.
        /// </summary>
        public void RayTest(ref Ray ray, out float? t, out NucleusModelData model) {
            model = null;
            float tCurrent = float.MaxValue;

            bool hasIntersected = false;
            for(int i = 0; i < scene.Models.Count; i++) {
                NucleusModelData mDat = scene.Models[i];

                for(int ii = 0; ii < mDat.MeshData.Count; ii++) {
                    NucleusModelMeshData mMeshDat = mDat.MeshData[ii];

                    // The box test only skips meshes; its distance is not compared.
                    var check = ray.Intersects(mMeshDat.BoundingBox);
                    if(check != null) {
                        NucleusModelMeshElementData vEle = null;
                        for(int iii = 0; iii < mMeshDat.Elements.Count; iii++) {
                            NucleusModelMeshElementData e = mMeshDat.Elements[iii];
                            if(e.Usage == VertexElementUsage.Position) {
                                vEle = e;
                                break;
                            }
                        }

                        var enumerated = vEle.Array;

                        // Indices are read as a triangle list, three per triangle; e.g. six
                        // indices give triangles starting at 0 and 3.
                        for(int iii = 0; iii < mMeshDat.Indices.Indices.Length - 2; iii += 3) {
                            int i1 = mMeshDat.Indices.Indices[iii];
                            int i2 = mMeshDat.Indices.Indices[iii + 1];
                            int i3 = mMeshDat.Indices.Indices[iii + 2];

                            Vector3 vert1 = (Vector3)enumerated[i1];
                            Vector3 vert2 = (Vector3)enumerated[i2];
                            Vector3 vert3 = (Vector3)enumerated[i3];

                            float curT;
                            if(IntersectionUtil.RayTriangleIntersect(ray, vert1, vert2, vert3, out curT)) {
                                hasIntersected = true;

                                if(curT < tCurrent) {
                                    model = mDat;
                                    tCurrent = curT;
                                }
                            }
                        }
                    }
                }
            }

            t = null;
            if(hasIntersected)
                t = tCurrent;
        }

        /// <summary>
        /// Leaves the pixel with the color set by BeginDraw.
        /// </summary>
        public void PixelFree(ref Point pixel) {
        }

        public void PixelTaken(ref Point pixel, ref Color color) {
            // Row-major index; e.g. width 640 and pixel (3, 2) give 3 + 2 * 640 = 1283.
            data[pixel.X + pixel.Y * resolution.X] = color;
        }

        public void EndDraw() {
            // The buffer length equals the texture's pixel count, as set in Initialize.
            screenTarget.SetData<Color>(data);

            IDrawer2D drawer = Core.Instance.RenderManager2D.Drawer;
            drawer.Begin();
            drawer.Draw(screenTarget, Vector2.Zero, Color.White);
            drawer.End();
        }
    }
}
