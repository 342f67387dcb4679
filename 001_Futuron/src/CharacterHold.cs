/*
 * Attaches items to a character's bones and moves them with the animated skeleton. Three maps are
 * kept in step: Holders by bone index (from Char.BoneIndices), HoldersByType by BoneName, and
 * BoneNames from item ID to bone. AddControl puts a control on a bone and drops whatever was there
 * before. RemoveControl and RemoveByItemId clear the entry from all three maps. The constructor
 * subscribes to DefaultPlayer.OnBoneCalculated; for every calculated bone that has a holder, the
 * handler builds the bone's transform up its parent chain and sets the holder's World.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nucleus;
using Microsoft.Xna.Framework;
using Futuron.Quest.History;
using Nucleus.Skinning;

namespace Futuron
{
    public class CharacterHold : BaseControl
    {
        /// <summary>
        /// Keyed by skeleton bone index, which is what the bone-calculated event reports.
        /// </summary>
        public Dictionary<int, ActorControl> Holders;
        private Dictionary<BoneName, ActorControl> HoldersByType;
        /// <summary>
        /// At most one item ID per bone, because AddControl removes other IDs on the same bone
        /// first.
        /// </summary>
        private Dictionary<string, BoneName> BoneNames;

        Character Char;
        public CharacterHold(Character cha)
            : base()
        {
            Char = cha;
            Holders = new Dictionary<int, ActorControl>();
            BoneNames = new Dictionary<string, BoneName>();
            HoldersByType = new Dictionary<BoneName, ActorControl>();
            Char.DefaultPlayer.OnBoneCalculated +=
                  DefaultPlayer_OnBoneCalculated;
        }
        public virtual T AddControl<T>(T control, BoneName type, string itemId) where T : ActorControl
        {
            ActorControl item = null;

            // An item replaced on this bone takes its ID along.
            foreach (var replacedId in BoneNames.Where(b => b.Value == type && b.Key != itemId).Select(b => b.Key).ToList())
                BoneNames.Remove(replacedId);

            // The same item moved to another bone keeps its single entry with the new bone.
            if (!BoneNames.ContainsKey(itemId))
            {
                BoneNames.Add(itemId, type);
            }
            else
            {
                BoneNames[itemId] = type;
            }

            // item ends up holding the control that was on this bone before, if there was one.
            if (!HoldersByType.ContainsKey(type))
            {
                HoldersByType.Add(type, control);
            }
            else
            {
                item = HoldersByType[type];
                HoldersByType[type] = control;
            }
            if (!Holders.ContainsKey(Char.BoneIndices[type]))
            {
                Holders.Add(Char.BoneIndices[type], control);
            }
            else
            {
                item = Holders[Char.BoneIndices[type]];
                Holders[Char.BoneIndices[type]] = control;
            }

            // Calls the base removal directly, because the override would search the maps, which
            // now hold the new control, for the old one.
            if (item != null)
            {
                base.RemoveControl(item);
            }

            return base.AddControl<T>(control);
        }

        /// <summary>
        /// An unknown ID is ignored; a known one goes through the override so all three maps are
        /// cleared.
        /// </summary>
        public void RemoveByItemId(string id)
        {
            if (BoneNames.ContainsKey(id))
            {
                BoneName bn = BoneNames[id];
                ActorControl ac = HoldersByType[bn];
                this.RemoveControl(ac);
            }
        }

        public virtual bool ContainsBone(BoneName type)
        {
            return HoldersByType.ContainsKey(type);
        }

        /// <summary>
        /// Entries are found by value. The bone found in HoldersByType is then used to find the
        /// item ID in BoneNames. SingleOrDefault throws if the same control sits on more than one
        /// bone.
        /// </summary>
        public override void RemoveControl(IControl control)
        {
            base.RemoveControl(control);
            var currentHolder = Holders.SingleOrDefault(c => c.Value == control);
            var currentHolderBone = HoldersByType.SingleOrDefault(c => c.Value == control);
            var boneNames = BoneNames.SingleOrDefault(c => c.Value == currentHolderBone.Key);
            Holders.Remove(currentHolder.Key);
            HoldersByType.Remove(currentHolderBone.Key);
            BoneNames.Remove(boneNames.Key);

        }
        /// <summary>
        /// Empties Controls and the maps directly, without calling RemoveControl for each item.
        /// </summary>
        public void Clear()
        {
            this.Controls.Clear();

            Holders.Clear();
            HoldersByType.Clear();
            BoneNames.Clear();

        }
        /// <summary>
        /// Leaves newBoneMatrix untouched, so the skeleton animates as usual; only the holder is
        /// moved.
        /// </summary>
        private void DefaultPlayer_OnBoneCalculated(SkinnedAnimationClip currentClip, Frame_Skinned frame, BoneKeyFrameCollection bone, Matrix boneMatrix, ref Matrix? newBoneMatrix)
        {
                if (Holders.ContainsKey(bone.BoneIndex))
                {
                    ActorControl holder = Holders[bone.BoneIndex];

                    BoneKeyFrameCollection bo = bone;
                    Matrix newMatrix = Matrix.Identity;
                    // Walks from the bone up through its parents. It multiplies each one's
                    // keyframe scale, rotation and translation onto the right of the running
                    // product, so the child's local transform is applied first. The walk stops at
                    // the first parent the clip has no track for.
                    do
                    {
                        int index = 0;
                        bo.FindKeyFrameByTime(frame.Frame, out index);
                        Frame_Skinned keyframe = bo.KeyFrames[index];

                        newMatrix *= Matrix.CreateScale(keyframe.Scale) *
                            Matrix.CreateFromQuaternion(keyframe.Orientation) *
                            Matrix.CreateTranslation(keyframe.Position);

                        if (currentClip.Bones.ContainsKey(bo.Bone.ParentBone))
                        {
                            bo = currentClip.Bones[bo.Bone.ParentBone];
                        }
                        else
                        {
                            bo = null;
                        }

                    } while (bo != null);
                    
                  // The bone's model-space transform is then placed in the world by the
                  // character's world matrix.
                  holder.World = newMatrix * Char.World;
                }
            
        }
    }
}
