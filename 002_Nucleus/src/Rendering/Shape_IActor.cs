/*
 * Draws an actor's skeleton as red lines, one from each bone to its parent. Draw turns off depth
 * testing and walks the bones. For each bone it converts its absolute transform, and its parent's,
 * into world space through the actor's World matrix. It hands each pair to DrawLine, which reuses
 * one two-vertex array for every line.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Editor;

using Nucleus.Skinning;

namespace Nucleus.Rendering
{
    /// <summary>
    /// A shape for ActorControl instances. draw their bones.
    /// </summary>
    public class Shape_IActor : IShape
    {
        public VertexPositionColor[] Vertices { get; protected set; }

        public bool UseVertexColor { get; set; }

        public Shape_IActor()
        {
            Vertices = new VertexPositionColor[2];
            Vertices[0] = new VertexPositionColor(Vector3.Zero, Color.White);
            Vertices[1] = new VertexPositionColor(Vector3.Forward, Color.White);
            UseVertexColor = true;
        }

        /// <summary>
        /// shape.Object must be an ActorControl or the cast throws. The loop runs to
        /// SkinTransforms.Length but reads NucleusModel.SkinnedBones, so the model needs at least
        /// that many bones. Bones whose parent is -1 are skipped: a skeleton of 20 bones with one
        /// root draws 19 lines.
        /// </summary>
        public void Draw(ShapeColor shape, ICamera3D Camera, ShapeDrawer drawer, Effect effect)
        {
            ActorControl actor = (ActorControl)shape.Object;
            GraphicsDevice device = Core.Instance.GraphicsDevice;
            // With depth testing off, lines are drawn regardless of what is already in the depth
            // buffer.
            device.DepthStencilState = DepthStencilState.None;

            // for each bone, draw a line from bone to parent

            for (int i = 0; i < actor.SkinTransforms.Length; i++)
            {
                SkinnedBone bone = actor.NucleusModel.SkinnedBones[i];
                Matrix transform = actor.NucleusModel.GetBoneAbsoluteTransform(i, actor);

                // no parent, no line
                if (bone.ParentBone == -1)
                    continue;

                Matrix parentTransform = actor.NucleusModel.GetBoneAbsoluteTransform(bone.ParentBone, actor);

                // The translation of an absolute bone transform is a model-space point;
                // transforming it by actor.World gives the world-space position.
                Vector3 transformTranslation = Vector3.Transform(transform.Translation, actor.World);
                Vector3 parentTransformTranslation = Vector3.Transform(parentTransform.Translation, actor.World);

                DrawLine(transformTranslation,
                    parentTransformTranslation,
                    Color.Red, 
                    effect);
            }

        }

        private void DrawLine(Vector3 start, Vector3 end, Color color, Effect effect)
        {
            GraphicsDevice device = Core.Instance.GraphicsDevice;

            // A BasicEffect gets the line color as its diffuse color; other effects see the color
            // only through the vertices.
            if (effect is BasicEffect)
            {
                BasicEffect basicEffect = (BasicEffect)effect;

                basicEffect.DiffuseColor = color.ToVector3();
            }

            // The shared Vertices array is overwritten for each line, so afterwards it holds only
            // the last line drawn.
            Vertices[0].Position = start;
            Vertices[0].Color = color;

            Vertices[1].Position = end;
            Vertices[1].Color = color;


            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[i];
                pass.Apply();
                // One LineList primitive from the two vertices, issued once per effect pass.
                device.DrawUserPrimitives<VertexPositionColor>(
                    PrimitiveType.LineList, Vertices, 0, 1);
            }
        }
    }
}
