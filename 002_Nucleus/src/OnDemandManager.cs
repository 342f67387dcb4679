/*
 * Loads whole models and single model meshes only when a culler reports that they are needed.
 * CheckActor starts an asynchronous content load whose callback assigns actor.Model. CheckMesh is
 * polled per mesh: a mesh with no data that is not loading is marked Loading and queued to
 * LoadOnDemandMesh on the thread pool, which reads it from the model's stream into data.Data. A
 * later CheckMesh call sees data.Data set and calls EndMakingMesh on its own thread to build the
 * mesh and install it in model.Meshes.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Rendering;
using System.Linq;
using System.IO;

namespace Nucleus
{
    public class OnDemandManager
    {
        #region Variables

        private object ob = new object();
        /// <summary>
        /// One delegate for LoadOnDemandMesh, built in the constructor and reused for every queued
        /// request.
        /// </summary>
        protected WaitCallback LoadMeshCallBack;

        #endregion

        #region Constructor

        public OnDemandManager()
        {
            LoadMeshCallBack = new WaitCallback(LoadOnDemandMesh);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// With rightAway the read runs on the calling thread, and the mesh is built at once only
        /// if data arrived; a failed read leaves data.Data null. Otherwise the read is queued and a
        /// later CheckMesh call finishes the mesh.
        /// </summary>
        public void MakeMesh(NucleusModel model, int meshIndex, NucleusModelBoundingSphereData data, bool rightAway)
        {
            OnLoadMeshParam param = new OnLoadMeshParam()
                                        {
                                            Data = data,
                                            Index = meshIndex,
                                            Model = model
                                        };
            if (rightAway)
            {
                LoadOnDemandMesh(param);
                if (data.Data != null)
                    EndMakingMesh(data, model, meshIndex);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(LoadMeshCallBack, param);
            }
        }

        /// <summary>
        /// Called for an actor whose model is not there yet, so both overloads count it into
        /// modelsNotLoaded, whether or not the culler starts its load.
        /// </summary>
        public void CheckActor(
            IModelActor actor, ICuller culler, ref Vector3 lightPosition, ref Vector3 lightTarget,
            BoundingFrustum frustum, ref int modelsNotLoaded)
        {
            modelsNotLoaded++;
            BoundingSphere boundingSphere = new BoundingSphere(actor.Position, actor.OnDemandSize);
            if (culler.ShouldLoad(
                    frustum, boundingSphere, ref lightPosition,
                    ref lightTarget))
            {
                string modelPlace = actor.ModelPlace;
                // The extension test ignores case, so a path ending in .NM also takes the
                // NucleusModel loader; any other path loads as NModel.
                if (modelPlace.ToLower().EndsWith(".nm"))
                    Core.Instance.ContentManager.LoadNucleusModel(modelPlace, NucleusModelLoadOptions.DefaultOptions, (ob, ob2) => actor.Model = (NucleusModel)ob, null);
                else
                    Core.Instance.ContentManager.Load<NModel>(modelPlace, (ob, ob2) => actor.Model = (NModel)ob, null);
            }
        }

        public void CheckActor(IModelActor actor, ICuller culler, ICamera3D camera, ref int modelsNotLoaded)
        {
            modelsNotLoaded++;
            BoundingSphere boundingSphere = new BoundingSphere(actor.Position, actor.OnDemandSize);
            if (culler.ShouldLoad(camera, boundingSphere))
            {
                string modelPlace = actor.ModelPlace;
                if (modelPlace.ToLower().EndsWith(".nm"))
                    Core.Instance.ContentManager.LoadNucleusModel(modelPlace, NucleusModelLoadOptions.DefaultOptions, (ob, ob2) => actor.Model = (NucleusModel)ob, null);
                else
                    Core.Instance.ContentManager.Load<NModel>(modelPlace, (ob, ob2) => actor.Model = (NModel)ob, null);
            }
        }

        public void CheckMesh(Matrix world, NucleusModel model, int meshIndex, ICamera3D camera, ICuller culler, ref int meshesNotLoaded)
        {
            // Every outcome except queuing a load or finishing a mesh counts into meshesNotLoaded:
            // models without on-demand support, meshes still loading, and meshes the culler
            // declines.
            if (model.SupportOnDemandLoading)
            {
                NucleusModelBoundingSphereData data = model.BoundingSphereData[meshIndex];

                if (data.Data == null)
                {
                    if (!data.Loading)
                    {
                        BoundingSphere sphere = data.BoundingSphere;
                        // The stored sphere is moved by the mesh's own matrix first and then by
                        // world, so the culler tests it in world space.
                        sphere = sphere.Transform(data.Matrix);
                        sphere = sphere.Transform(world);
                        if (culler.ShouldLoad(camera, sphere))
                        {
                            // Loading is set before the work is queued, so later CheckMesh calls
                            // do not queue the same mesh again while its read is in progress.
                            data.Loading = true;
                            MakeMesh(model, meshIndex, data, false);
                        }
                        else
                        {
                            meshesNotLoaded++;
                        }
                    }
                    else
                    {
                        meshesNotLoaded++;
                    }
                }
                else
                {
                    EndMakingMesh(data, model, meshIndex);
                }
            }
            else
            {
                meshesNotLoaded++;
            }
        }

        protected void EndMakingMesh(NucleusModelBoundingSphereData data, NucleusModel model, int meshIndex)
        {
            // The device's vertex and index buffers are unbound before MakeMesh receives the
            // model's shared buffers, so neither is bound while the mesh is made from them.
            GraphicsDevice graphicsDevice = Core.Instance.GraphicsDevice;
            graphicsDevice.SetVertexBuffer(null);
            graphicsDevice.Indices = null;
            data.BeginLoading(data.Data);
            NucleusModelMesh mesh = NucleusModel.MakeMesh(model, data.Data, model.VertexBuffer, model.IndexBuffer, data.CustomEffect);
            model.Meshes[meshIndex] = mesh;
            data.Loaded(mesh);

            // Once the mesh is installed the read data is released: its Elements are cleared and
            // data.Data is nulled, so a later CheckMesh does not build this mesh a second time.
            data.Data.Elements.Clear();
            data.Data.Elements = null;
            data.Data = null;

            model.LoadedOnDemandMesh(meshIndex, mesh);
        }

        #endregion

        #region Private methods

        private void LoadOnDemandMesh(object obj)
        {
            // Queued requests run one at a time; each one moves Position on a stream and reader
            // that its model shares, so overlapping reads would interleave.
            lock (this)
            {
                try
                {
                    OnLoadMeshParam param = (OnLoadMeshParam)obj;
                    // The stream is opened on first use, registered under "streams" with the
                    // resource manager, and reused by later reads for the same model.
                    if (param.Model.LoadStream.Stream == null)
                    {
                        param.Model.LoadStream.Stream = TitleContainer.OpenStream(param.Model.LoadStream.FileName);
                        Core.Instance.ResourceManager.RegisterResource("streams", param.Model.LoadStream.Stream);
                    }

                    if (param.Model.Reader == null)
                        param.Model.Reader = new BinaryReader(param.Model.LoadStream.Stream);
                    param.Model.LoadStream.Stream.Position = param.Data.StartByte;
                    NucleusModelMeshData data = NucleusModelProcessor.ReadMesh(null, param.Model.LoadStream.Stream, param.Model.Reader);
                    if (param.Model.OCTree.IsOnDemand && (param.Data.OCTreeData != null))
                    {
                        System.Collections.Generic.IEnumerable<OCTreeIndice> indices = param.Data.OCTreeData.OCTreeIndices.Values;
                        // Octree nodes are read in ascending Depth, each after seeking to its own
                        // StartByte; for example, depths 2, 0, 1 are read as 0, 1, 2.
                        IOrderedEnumerable<OCTreeIndice> orderedIndices = indices.OrderBy(i => i.Depth);
                        for (int i = 0; i < orderedIndices.Count(); i++)
                        {
                            OCTreeIndice indice = orderedIndices.ElementAt(i);
                            param.Model.LoadStream.Stream.Position = indice.StartByte;
                            // Any exception in the read clears data.Loading so the mesh can be
                            // requested again.
                            NucleusModelProcessor.ReadOctreeNode(param.Model.LoadStream.Stream, param.Model.Reader, param.Model.OCTree, null);
                        }
                    }
                    // data.Data is assigned only after the mesh and all octree nodes are read, so
                    // callers never see a partly read mesh.
                    param.Data.Data = data;
                }
                catch (Exception)
                {
                    ((OnLoadMeshParam)obj).Data.Loading = false;
                }
            }
        }

        #endregion

    }
}
