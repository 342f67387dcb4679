using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Nucleus;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus.Rendering;
#if MONOGAME
using Microsoft.Xna.Framework.Consoles;
#endif

namespace Nucleus
{
    public class PickingManager_Color : IPickingManager
    {
        public ManipulationMode3D Mode;
        public SemanticEffect PickingEffect;
        public RenderTarget2D Target;
        public RenderTarget2D OverTarget;
        public RenderTarget2D PickerTarget;
        public NucleusModel Cylinder;
        public NucleusModel Plane;
        public NucleusModel Cone;
        public NucleusModel LightModel;
        public RenderingMaterial Material;
        public Nucleus.Rendering.ShapeDrawer Drawer;
        Color LastPickColor;

        protected Nucleus.Rendering.IIrisRenderManager render;

        public PickingManager_Color(IIrisRenderManager render)
        {
            this.render = render;

        }

        public void Enable()
        {
            this.Started = true;
            this.Reset();
        }

        public bool Started { get; protected set; }

        public void Reset()
        {
        }

        void PickingEffect_OnDrawingActor(IActor value)
        {
            Color actorColor = this.GetColor(value);
            PickingEffect.Effect.Parameters["ActorColor"].SetValue(actorColor.ToVector3());
        }

        public Color GetColor(IPicked actor)
        {

            if (actor.PickingTag == null)
            {
                if (LastPickColor.B < 255)
                {
                    LastPickColor.B += 1;
                }
                else if (LastPickColor.G < 255)
                {
                    LastPickColor.G += 1;
                    LastPickColor.B = 0;
                }
                else if (LastPickColor.R < 255)
                {
                    LastPickColor.R += 1;
                    LastPickColor.G = 0;
                }
                actor.PickingTag = new Color(LastPickColor.R, LastPickColor.G, LastPickColor.B);
            }

            Color pickColor = (Color)actor.PickingTag;

            return pickColor;
        }

        public int Grid { get; protected set; }

        protected float relativeScale = 1;
        protected float increase = 0;
        public bool BlockInput;
        protected bool manipulating;
        protected Vector3 unitAxis;
        protected IPicked selectedObj;
        protected float scaleBefore;
        protected Vector3 currentPosition;

        protected Vector3 projStart;
        protected Vector3 projEnd;

        public void Draw()
        {

            if (!this.Started) { return; }

            var core = Core.Instance;
            GraphicsDevice device = core.GraphicsDevice;
            ICamera3D camera = core.CameraManager.Camera3D;
            Vector2 mousePos = core.InputManager.MousePosition;
            PresentationParameters pp = device.PresentationParameters;
            Viewport viewport = device.Viewport;
            IInputManager input = core.InputManager;


        }

        protected Line3D XLine;
        protected Line3D YLine;
        protected Line3D ZLine;
        protected Line3D XYLine1;
        protected Line3D XYLine2;
        protected Line3D YZLine1;
        protected Line3D YZLine2;
        protected Line3D XZLine1;
        protected Line3D XZLine2;

        void ApplyAxis(Vector3 axis, ICamera3D Camera)
        {

            Matrix identity = Matrix.Identity;
            Matrix proj = Camera.Projection;
            Matrix view = Camera.View;
            Viewport viewport = Core.Instance.GraphicsDevice.Viewport;
            Vector2 delta = Core.Instance.InputManager.MousePositionDelta;

            if (delta != Vector2.Zero)
            {
                Vector3 vCenter = viewport.Project(Vector3.Zero, proj, view, identity);
                Vector3 vDir = viewport.Project(axis, proj, view, identity);

                Vector3 vUnitDir = Vector3.Normalize(vDir - vCenter);

                float combinedDelta = delta.X + delta.Y;


                if (Mode == ManipulationMode3D.Translation)
                {

                    vDir = vCenter + vUnitDir * Vector3.Dot(new Vector3(delta, 0), vUnitDir);
                }
                else
                {
                    vDir = vCenter + vUnitDir * Vector3.Dot(new Vector3(combinedDelta, combinedDelta, 0), vUnitDir);
                }

                vCenter = viewport.Unproject(vCenter, proj, view, identity);
                vDir = viewport.Unproject(vDir, proj, view, identity);

                Vector3 delta3D = vDir - vCenter;

                float dist = Math.Abs(Vector3Util.Sum(delta3D));
                increase += dist;

                if (increase > Grid)
                {
                    increase = 0;

                    var sign = combinedDelta > 0 ? 1 : -1;

                    switch (Mode)
                    {
                        default: return;

                        case ManipulationMode3D.Translation:
                            {

                                if (Grid != 0)
                                {
                                    var GridScale = (unitAxis * new Vector3(Grid) * sign);
                                    GridScale.Y = -GridScale.Y;
                                    Vector3 op = selectedObj.Position + GridScale;
                                    op.X = MathUtil.NextMultiple((int)op.X, Grid);
                                    op.Y = MathUtil.NextMultiple((int)op.Y, Grid);
                                    op.Z = MathUtil.NextMultiple((int)op.Z, Grid);
                                    selectedObj.Position = op;
                                }
                                else
                                {
                                    selectedObj.Position = selectedObj.Position + delta3D;
                                }

                            } break;

                        case ManipulationMode3D.Scale:
                            {
                                float MinScale = 0.1f;
                                if (selectedObj is IPickedOriented)
                                {
                                    var selOriented = (IPickedOriented)selectedObj;

                                    if (Grid != 0)
                                    {
                                        var GridScale = (unitAxis * new Vector3(Grid) * sign);
                                        Vector3 op = selOriented.Scale + GridScale;
                                        op.X = MathUtil.NextMultiple((int)op.X, Grid);
                                        op.Y = MathUtil.NextMultiple((int)op.Y, Grid);
                                        op.Z = MathUtil.NextMultiple((int)op.Z, Grid);
                                        selOriented.Scale = Vector3Util.Min(op, new Vector3(MinScale));
                                    }
                                    else
                                    {
                                        selOriented.Scale = selOriented.Scale + delta3D;
                                        selOriented.Scale = Vector3Util.Min(selOriented.Scale, new Vector3(MinScale));
                                    }

                                }
                            } break;

                        case ManipulationMode3D.UniformScale:
                            {
                                if (selectedObj is IPickedOriented)
                                {
                                    var selOriented = (IPickedOriented)selectedObj;
                                    float MinScale = 0.1f;
                                    if (Grid != 0)
                                    {
                                        Vector3 op = selOriented.Scale + new Vector3(Grid * sign);
                                        op.X = MathUtil.NextMultiple((int)op.X, Grid);
                                        op.Y = MathUtil.NextMultiple((int)op.Y, Grid);
                                        op.Z = MathUtil.NextMultiple((int)op.Z, Grid);
                                        selOriented.Scale = Vector3Util.Min(op, new Vector3(MinScale));
                                    }
                                    else
                                    {
                                        selOriented.Scale = Vector3Util.Min(selOriented.Scale + new Vector3(Vector3Util.Average(delta3D)), new Vector3(MinScale));
                                    }
                                }
                            } break;

                        case ManipulationMode3D.Rotation:
                            {
                                if (selectedObj is IPickedOriented)
                                {
                                    var selOriented = (IPickedOriented)selectedObj;
                                    if (Grid != 0)
                                    {
                                        var GridRotation = Vector3Util.ToRadians(unitAxis * new Vector3(Grid) * sign);
                                        GridRotation.Y = -GridRotation.Y;
                                        Vector3 op = selOriented.Rotation + GridRotation;
                                        selOriented.Rotation = op;
                                    }
                                    else
                                    {
                                        selOriented.Rotation = selOriented.Rotation + delta3D;
                                    }
                                }
                            } break;
                    }
                }
            }
        }

        void After()
        {

            var drawer = Core.Instance.RenderManager2D.Drawer;
            drawer.Begin();
            drawer.Draw(OverTarget, Vector2.Zero, Color.White);
            drawer.End();
        }

        void DrawNucleus(NucleusModel model)
        {
            for (int i = 0; i < model.Meshes.Length; i++)
            {
                DrawNucleus(model.Meshes[i]);
            }
        }

        void DrawNucleus(NucleusModelMesh mesh)
        {
            GraphicsDevice device = Core.Instance.GraphicsDevice;


            device.Indices = mesh.IndexBuffer;
            device.SetVertexBuffer(mesh.VertexBuffer);
            var fx = PickingEffect.Effect;
            int passes = fx.CurrentTechnique.Passes.Count;
            for (int pass = 0; pass < passes; pass++)
            {
                fx.CurrentTechnique.Passes[pass].Apply();

                if (mesh.IndexBuffer == null)
                {
                    device.DrawPrimitives(PrimitiveType.TriangleList, 0, mesh.PrimitiveCount);
                }
                else
                {
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, mesh.VertexOffset, 0, mesh.NumVertices, mesh.StartIndex, mesh.PrimitiveCount);
                }
            }
        }

        public IPicked Pick(int X, int Y, out Vector3 axis)
        {
            var device = Core.Instance.GraphicsDevice;
            PresentationParameters pp = device.PresentationParameters;

            float ScaleRatioX = (float)Target.Width / (float)pp.BackBufferWidth;
            float ScaleRatioY = (float)Target.Height / (float)pp.BackBufferHeight;

            int XBackBuffToTarget = IntUtil.Clamp((int)(X * ScaleRatioX), 0, Target.Width - 1);
            int YBackBuffToTarget = IntUtil.Clamp((int)(Y * ScaleRatioY), 0, Target.Height - 1);

            Rectangle pickRectangle = new Rectangle(XBackBuffToTarget, YBackBuffToTarget, 1, 1);
            Color[] retrievedColor = new Color[1];
            Target.GetData(0, pickRectangle, retrievedColor, 0, 1);

            float ScaleRatioXPicker = (float)PickerTarget.Width / (float)pp.BackBufferWidth;
            float ScaleRatioYPicker = (float)PickerTarget.Height / (float)pp.BackBufferHeight;

            int XBackBuffToTargetPicker = IntUtil.Clamp((int)(X * ScaleRatioXPicker), 0, PickerTarget.Width - 1);
            int YBackBuffToTargetPicker = IntUtil.Clamp((int)(Y * ScaleRatioYPicker), 0, PickerTarget.Height - 1);

            Rectangle pickRectanglePicker = new Rectangle(XBackBuffToTargetPicker, YBackBuffToTargetPicker, 1, 1);
            Color[] retrievedColorPicker = new Color[1];
            PickerTarget.GetData(0, pickRectanglePicker, retrievedColorPicker, 0, 1);

            Color ActorColor = retrievedColor[0];
            Color pickerColor = retrievedColorPicker[0];
            axis = Vector3.Zero;

            if (pickerColor == Color.Transparent)
            {
                IObjectManager obj = Core.Instance.IrisRenderManager.ObjectManager;
                for (int i = 0; i < obj.ActorsCount; i++)
                {
                    IActor actor = obj.GetActor(i);

                    var pickColor = GetColor(actor);
                    if (pickColor == ActorColor)
                    {
                        return actor;
                    }
                }

                for (int i = 0; i < obj.Lights.Count; i++)
                {
                    ILight light = obj.Lights[i];

                    if (light is IPicked)
                    {
                        var op = (IPicked)light;
                        var pickColor = GetColor(op);
                        if (pickColor == ActorColor)
                        {
                            return op;
                        }
                    }
                }

                
            }

            axis = pickerColor.ToVector3();
            return null;


        }

    }
}
