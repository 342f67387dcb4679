/*
 * Prepares lightmap ray tracing for one mesh of a model and answers ray queries against the scene.
 * Start records the resolution, world matrix, target model and mesh index. It also loads two
 * shader effects, gathers occluder geometry from the actors in the control tree plus the target
 * model, and takes the current light list. GetData renders normal and position data for the chosen
 * mesh into two GPU targets and reads them back, while ShootRay tests the gathered triangles on
 * the CPU. Both rely on state that Start sets, so Start must succeed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Nucleus.Rendering.LightMap
{
    /// <summary>
    /// Worker to generate lightmap.
    /// </summary>
    public class CPULightMapRayTracingWorker : ILightMapRayTracingWorker
    {
        protected Matrix World;
        protected NucleusModel nucleusModel;
        
        /// <summary>
        /// Holds position-only geometry of every occluder, with the target model last. It is filled
        /// during Start and read by ShootRay.
        /// </summary>
        private NucleusModelData[] models;
        /// <summary>
        /// Resets both render targets through a full-screen quad before the mesh is drawn.
        /// </summary>
        protected Effect ClearRayTrace;
        protected Effect RayTrace;
        protected int MeshIndex;

        #region Data

        public int LightMapResolution
        {
            get;
            protected set;
        }

        public List<ILight> Lights { get; protected set; }

        public bool Ready { get; protected set; }

        #endregion

        public string Start(int resolution, Matrix world, NucleusModel nucleus, int meshIndex)
        {
            // Any exception during setup is swallowed and reported only as the string "Error". An
            // empty string means success, and Ready is then true.
            try
            {
                LightMapResolution = resolution;
                World = world;
                MeshIndex = meshIndex;
                nucleusModel = nucleus;

                // Effects are loaded once and reloaded only when missing or disposed, so repeated
                // Start calls reuse them.
                if (ClearRayTrace == null || ClearRayTrace.IsDisposed)
                {
                    ClearRayTrace = Core.Instance.ContentManager.Load<Effect>("shaders\\RayTracingClear");
                }
                if (RayTrace == null || RayTrace.IsDisposed)
                {
                    RayTrace = Core.Instance.ContentManager.Load<Effect>("shaders\\RayTracing");
                }

                var targetData = NucleusModelProcessor.GetNucleusModelData(nucleus, 
                                            NucleusModelExtractData.Position, 
                                            false, false);

                // The list of occluders is built only on the first Start. Later calls keep the
                // first scene even when the nucleus model changes, although targetData is still computed
                // each time.
                if (models == null)
                {
                    var list = new List<NucleusModelData>();

                    //Add all the models in the control manager
                    for (int k = 0; k < Core.Instance.ControlManager.Controls.Values.Count; k++)
                    {
                        // ElementAt re-enumerates Values on each pass. The loop still visits each
                        // top-level control once, in dictionary order.
                        var ctrl = Core.Instance.ControlManager.Controls.Values.ElementAt(k);
                        // LoopMakeData skips the target model, which is appended below instead, so
                        // it always sits last in the array.
                        LoopMakeData(ctrl, list, nucleus);
                    }

                    list.Add(targetData);

                    models = list.ToArray();
                    list = null;
                }

                //Get the lights from the current Iris render
                Lights = Core.Instance.IrisRenderManager.ObjectManager.Lights;

                // Within this class Ready is only ever set to true, and only after every step
                // above has succeeded.
                Ready = true;

                return string.Empty;
            }
            catch
            {
                return "Error";
            }
        }

        /// <summary>
        /// Needs Start first, because it uses LightMapResolution, ClearRayTrace, nucleusModel and
        /// MeshIndex. Each call allocates its own pair of targets and disposes them before
        /// returning.
        /// </summary>
        public void GetData(out Vector4[] normalData, out Vector4[] positionData)
        {
            RenderTarget2D normal = new RenderTarget2D(Core.Instance.GraphicsDevice, LightMapResolution, LightMapResolution, false, SurfaceFormat.Vector4, DepthFormat.Depth24Stencil8);
            RenderTarget2D position = new RenderTarget2D(Core.Instance.GraphicsDevice, LightMapResolution, LightMapResolution, false, SurfaceFormat.Vector4, DepthFormat.Depth24Stencil8);

            var device = Core.Instance.GraphicsDevice;

            //Prepara o ambiente para o desenho
            device.BlendState = BlendState.Opaque;

            // Binding both targets at once lets one pass write normals to the first target and
            // positions to the second.
            device.SetRenderTargets(normal, position);
            // Both targets are reset by drawing the clear effect over a full-screen quad before
            // the mesh is drawn.
            ClearRayTrace.CurrentTechnique.Passes[0].Apply();
            Quad.DrawFullQuad();

            var m = nucleusModel.Meshes[MeshIndex];

            //Draws to the target
            this.DrawNucleus(m, World);

            // The targets must be unbound before their contents can be read back with GetData.
            device.SetRenderTarget(null);
            
            // Each array holds one Vector4 per texel, row by row; a resolution of 256 gives 65,536
            // entries.
            normalData = new Vector4[normal.Width * normal.Height];
            positionData = new Vector4[normal.Width * normal.Height];

            normal.GetData<Vector4>(normalData);
            position.GetData<Vector4>(positionData);

            normal.Dispose();
            position.Dispose();
           
        }

        /// <summary>
        /// Draws the mesh with every pass of the current RayTrace technique. The mesh's own World
        /// is multiplied by the supplied world, so the mesh transform applies before the caller's.
        /// </summary>
        private void DrawNucleus(NucleusModelMesh mesh, Matrix world)
        {
            var effect = RayTrace;
            effect.Parameters["World"].SetValue(mesh.World * world);

            var device = Core.Instance.GraphicsDevice;

            device.Indices = mesh.IndexBuffer;
            device.SetVertexBuffer(mesh.VertexBuffer);

            int count = effect.CurrentTechnique.Passes.Count;

            for (int i = 0; i < count; i++)
            {
                effect.CurrentTechnique.Passes[i].Apply();

                // Meshes without an index buffer are drawn straight from the vertex buffer.
                // Indexed meshes use VertexOffset as the base vertex and StartIndex into the index
                // buffer.
                if (mesh.IndexBuffer == null)
                {
                    device.DrawPrimitives(PrimitiveType.TriangleList, 0, mesh.PrimitiveCount);
                }
                else
                {
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                                mesh.VertexOffset,
                                                0,
                                                mesh.NumVertices,
                                                mesh.StartIndex, mesh.PrimitiveCount);
                }
            }
        }

        /// <summary>
        /// Reports the nearest hit. Only meshes whose bounding box the ray crosses are tested.
        /// </summary>
        public bool ShootRay(Ray ray, out float? t)
        {
            t = null;
            for (int i = 0; i < models.Length; i++)
            {
                var data = models[i];

                for (int m = 0; m < data.MeshData.Count; m++)
                {
                    var meshData = data.MeshData[m];

                    if (ray.Intersects(meshData.BoundingBox) != null)
                    {

                        // The first element with Position usage supplies the vertex positions; any
                        // later position elements are ignored.
                        NucleusModelMeshElementData pos = null;

                        for (int n = 0; n < meshData.Elements.Count; n++)
                        {
                            var item = meshData.Elements[n];

                            if (item.Usage == VertexElementUsage.Position)
                            {
                                pos = item;
                                break;
                            }
                        }

                        var list = pos.Array;

                        // Indices are read three at a time, and the Length - 2 bound keeps z + 2
                        // in range. Trailing indices that don't form a whole triangle are skipped.
                        // Positions are used as stored, with no world transform.
                        for (int z = 0; z < meshData.Indices.Indices.Length - 2; z += 3)
                        {
                            int i1 = meshData.Indices.Indices[z];
                            int i2 = meshData.Indices.Indices[z + 1];
                            int i3 = meshData.Indices.Indices[z + 2];

                            Vector3 v1 = (Vector3)list[i1];
                            Vector3 v2 = (Vector3)list[i2];
                            Vector3 v3 = (Vector3)list[i3];

                            float distance;
                            // The nullable comparison keeps the closest hit. Hits at 5 and then 3
                            // leave t at 3, and a later hit at 4 is ignored.
                            if (IntersectionUtil.RayTriangleIntersect(ray, v1, v2, v3, out distance) &&
                                (t == null || distance < t))
                            {
                                t = distance;
                            }
                        }
                    }
                }
            }

            return t != null;
        }
        /// <summary>
        /// Walks the control tree depth first and adds position data for each actor's model, except
        /// the target model. An actor's Model that is a NucleusModel takes priority over its
        /// NucleusModel property. Actors that share one model each add their own copy of its data.
        /// </summary>
        protected void LoopMakeData(IControl control, List<NucleusModelData> modelData, NucleusModel nucleus)
        {
            if (control is IActor)
            {
                var actor = (IActor)control;
                NucleusModel nucleusModel = null;

                if (actor.Model is NucleusModel)
                {
                    nucleusModel = (NucleusModel)actor.Model;
                }
                else if (actor.NucleusModel != null)
                {
                    nucleusModel = actor.NucleusModel;
                }

                if (nucleusModel != null)
                {
                    if (nucleusModel != nucleus)
                    {
                        NucleusModelData nm = NucleusModelProcessor.GetNucleusModelData(nucleusModel, NucleusModelExtractData.Position, false, false);
                        modelData.Add(nm);
                    }
                }
            }

            // Children are visited whether or not this control is an actor.
            for (int i = 0; i < control.Controls.Values.Count; i++)
            {
                IControl ctrl = control.Controls.Values.ElementAt(i);

                LoopMakeData(ctrl, modelData, nucleus);
            }
        }
    }
}
