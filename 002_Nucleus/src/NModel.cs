/*
 * Deserializes a model asset from a content stream into an NModel: the XNA Model, an optional
 * OCTree, an optional custom bounding sphere, skinning bones, animation clips, bind pose, texture
 * paths and per-mesh on-demand data. Read consumes each section in a fixed order, so the writer
 * must emit the same layout. Each section is guarded by a presence flag or a count. Sections with
 * a zero count leave their property null, except Textures, which Read always creates.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Physics3D;
using Nucleus.Skinning;

namespace Nucleus {
    public class NModel : ISkinned {
        /// <summary>
        /// Set only when the stream declares at least one skinned bone.
        /// </summary>
        public bool Skinned { get; protected set; }
        public Model Model { get; set; }
        public Dictionary<string, SkinnedAnimationClip> AnimationClips { get; protected set; }
        public List<SkinnedBone> SkinnedBones { get; protected set; }
        public Matrix[] BindPose { get; set; }
        /// <summary>
        /// Texture paths keyed by slot index; slots whose flag was false have no entry.
        /// </summary>
        public Dictionary<int, string> Textures;
        public OCTree OCTree;
        public Dictionary<int, List<NModelOnDemandData>> OnDemandData { get; set; }
        public BoundingSphere? CustomBounds;

        public static NModel Read(ContentReader reader) {
            var model = new NModel();

            bool hasModel = reader.ReadBoolean();
            if(hasModel) {
                model.Model = reader.ReadObject<Model>();
            }

            bool hasOCTree = reader.ReadBoolean();
            if(hasOCTree) {
                model.OCTree = reader.ReadObject<OCTree>();
            }

            bool hasCustomBS = reader.ReadBoolean();
            if(hasCustomBS) {
                Vector3 center = reader.ReadVector3();
                float radius = reader.ReadSingle();

                model.CustomBounds = new BoundingSphere(center, radius);
            }
            
            // Each bone record is an inverse bind matrix, then a parent index, then an id.
            int skCount = reader.ReadInt32();
            if(skCount != 0) {
                model.SkinnedBones = new List<SkinnedBone>();
                model.Skinned = true;
                for(int i = 0; i < skCount; i++) {
                    Matrix inverseBind = reader.ReadMatrix();
                    int parentIndex = reader.ReadInt32();
                    string id = reader.ReadString();

                    model.SkinnedBones.Add(new SkinnedBone(inverseBind, parentIndex, id));
                }
            }

            // Each clip is an id, a duration, then per-bone keyframe lists; a repeated clip id or
            // bone index makes Dictionary.Add throw.
            int clipCount = reader.ReadInt32();
            if(clipCount != 0) {
                model.AnimationClips = new Dictionary<string, SkinnedAnimationClip>();
                for(int i = 0; i < clipCount; i++) {
                    string id = reader.ReadString();
                    int clipDuration = reader.ReadInt32();

                    int keyFrameCollectionsCount = reader.ReadInt32();
                    Dictionary<int, BoneKeyFrameCollection> keyFrameCollections = new Dictionary<int, BoneKeyFrameCollection>();
                    for(int ii = 0; ii < keyFrameCollectionsCount; ii++) {
                        int boneIndex = reader.ReadInt32();

                        int framesCount = reader.ReadInt32();
                        Frame_Skinned[] frames = new Frame_Skinned[framesCount];
                        for(int iii = 0; iii < framesCount; iii++) {
                            int framePlace = reader.ReadInt32();

                            // The stream stores scale, rotation, translation, but the constructor
                            // takes translation first, so the read order here matters.
                            Vector3 scale = reader.ReadVector3();
                            Quaternion rotation = reader.ReadQuaternion();
                            Vector3 translation = reader.ReadVector3();

                            frames[iii] = (new Frame_Skinned(framePlace, translation, scale, rotation));
                        }

                        // Collections receive the bone list read above, so bones must precede
                        // clips in the stream.
                        BoneKeyFrameCollection collection = new BoneKeyFrameCollection(model.SkinnedBones, boneIndex, frames);
                        keyFrameCollections.Add(collection.BoneIndex, collection);
                    }

                    SkinnedAnimationClip clip = new SkinnedAnimationClip(clipDuration, keyFrameCollections, id);
                    model.AnimationClips.Add(id, clip);
                }
            }

            int bindPoseCount = reader.ReadInt32();
            // BindPose stays null when the count is zero.
            if(bindPoseCount != 0) {
                model.BindPose = new Matrix[bindPoseCount];
                for(int i = 0; i < bindPoseCount; i++) {
                    Matrix bind = reader.ReadMatrix();
                    model.BindPose[i] = bind;
                }
            }

            int texCount = reader.ReadInt32();

            // A flag is read for every slot, present or not, which keeps the stream aligned.
            model.Textures = new Dictionary<int, string>();
            for(int i = 0; i < texCount; i++) {
                bool hasTex = reader.ReadBoolean();
                if(hasTex) {
                    string path = reader.ReadString();
                    model.Textures.Add(i, path);
                }
            }

            //On Demand
            bool hasDemand = reader.ReadBoolean();
            if(hasDemand) {
                model.OnDemandData = new Dictionary<int, List<NModelOnDemandData>>();
                // The on-demand section is read using the texture count as its record count; each
                // record is a mesh index, a part index, then an optional texture path.
                for(int i = 0; i < texCount; i++) {
                    int meshIndex = reader.ReadInt32();
                    int partIndex = reader.ReadInt32();

                    NModelOnDemandData data = new NModelOnDemandData();
                    data.MeshIndex = meshIndex;
                    data.MeshPartIndex = partIndex;

                    bool hasTex = reader.ReadBoolean();
                    if(hasTex) {
                        string texPlace = reader.ReadString();
                        data.TexturePlace = texPlace;
                    }

                    // Records are grouped by mesh index, keeping stream order within each mesh.
                    if(model.OnDemandData.ContainsKey(data.MeshIndex)) {
                        model.OnDemandData[data.MeshIndex].Add(data);
                    }
                    else {
                        List<NModelOnDemandData> l = new List<NModelOnDemandData>();
                        l.Add(data);
                        model.OnDemandData.Add(meshIndex, l);
                    }
                }
            }
            

            return model;
        }
    }
}
