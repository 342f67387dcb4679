/*
 * Queues debug shapes during a frame and draws them later with a BasicEffect set to the camera's
 * view and projection. Submit calls add objects to ToDraw, wrapping them with a colour in
 * ShapeColor when a colour is given. DrawEverything finds each object's renderer in Shapes by its
 * runtime type or one of its base classes, draws it, and then empties the queue. Draw renders a
 * single object immediately, matching its exact type only. Reset disposes and recreates the effect
 * and empties the queue.
 */
namespace Nucleus.Rendering
{
    using Nucleus.Physics3D;
    using Nucleus.Physics3D.Internal;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    public class ShapeDrawer
    {
        /// <summary>
        /// Maps a shape type to the renderer that draws it; ActorControl and IActor both map to a
        /// Shape_IActor instance.
        /// </summary>
        public Dictionary<Type, IShape> Shapes { get; protected set; }
        public BasicEffect BasicEffect { get; protected set; }

        private VertexPositionColor[] __lightVertices;

        public VertexPositionColor[] GetLightVertices() { return __lightVertices; }
        /// <summary>
        /// Four red vertices are set by the constructor; other code can replace them through
        /// SetLightVertices.
        /// </summary>
        public void SetLightVertices(VertexPositionColor[] value) { __lightVertices = value; }

        private List<object> _toDraw;
        public List<object> ToDraw
        {
            get { return _toDraw; }
            set { _toDraw = value; }
        }

        /// <summary>
        /// Applied to the graphics device at the start of DrawEverything; Reset puts it back to
        /// Default.
        /// </summary>
        public DepthStencilState DepthStencilState;

        public ShapeDrawer()
        {
            Shapes = new Dictionary<System.Type, IShape>();
            Shapes.Add(typeof(BoundingBox), new Shape_BoundingBox());
            Shapes.Add(typeof(BoundingSphere), new Shape_BoundingSphere());
            Shapes.Add(typeof(BoundingFrustum), new Shape_BoundingFrustum());
            Shapes.Add(typeof(Line3D), new Shape_Line3D());
            Shapes.Add(typeof(Cone3D), new Shape_Cone3D());
            Shapes.Add(typeof(CollisionPlane3D), new Shape_Plane3D());
            Shapes.Add(typeof(Plane), new Shape_Plane());
            Shapes.Add(typeof(CollisionCapsule), new Shape_Capsule());
            Shapes.Add(typeof(ActorControl), new Shape_IActor());
            Shapes.Add(typeof(IActor), new Shape_IActor());

            DepthStencilState = DepthStencilState.Default;

            ToDraw = new List<object>();
            BasicEffect = new BasicEffect(Core.Instance.GraphicsDevice);

            SetLightVertices(new VertexPositionColor[] {
                new VertexPositionColor(new Vector3(0, 1, 0), Color.Red),
                new VertexPositionColor(new Vector3(1, 0, 0), Color.Red),
                new VertexPositionColor(new Vector3(0, 1, 0), Color.Red),
                new VertexPositionColor(new Vector3(1, 0, 0), Color.Red)
            });
        }

        public void Submit(object obj)
        {
            ToDraw.Add(obj);
        }

        /// <summary>
        /// An object that is already a ShapeColor is queued as is, and the color argument is then
        /// ignored.
        /// </summary>
        public void Submit(object obj, Color color)
        {
            if (obj is ShapeColor)
            {
                ToDraw.Add(obj);
            }
            else
            {
                ToDraw.Add(new ShapeColor() { Object = obj, Color = color });
            }
        }

        /// <summary>
        /// The line overloads queue through Core.Instance.RenderManager3D.ShapeDrawer rather than
        /// this instance.
        /// </summary>
        public void Submit(Vector3 vertex1, Vector3 vertex2, Color color)
        {
            Core.Instance.RenderManager3D.ShapeDrawer.Submit(new Line3D(vertex1, vertex2, color));
        }

        /// <summary>
        /// Queues the three edges of a triangle as separate lines.
        /// </summary>
        public void Submit(Vector3 vertex1, Vector3 vertex2, Vector3 vertex3, Color color)
        {
            Core.Instance.RenderManager3D.ShapeDrawer.Submit(new Line3D(vertex1, vertex2, color));
            Core.Instance.RenderManager3D.ShapeDrawer.Submit(new Line3D(vertex2, vertex3, color));
            Core.Instance.RenderManager3D.ShapeDrawer.Submit(new Line3D(vertex1, vertex3, color));
        }

        public void DrawEverything(ICamera3D camera)
        {
            var objectType = typeof(object);
            var gd = Core.Instance.GraphicsDevice;

            BasicEffect.View = camera.View;
            BasicEffect.Projection = camera.Projection;
            BasicEffect.World = Matrix.Identity;

            gd.DepthStencilState = DepthStencilState;

            for (int i = 0; i < ToDraw.Count; i++)
            {
                var item = ToDraw[i];
                ShapeColor shapeColor;

                // Objects submitted without a colour are drawn red and not solid.
                if (item is ShapeColor)
                {
                    shapeColor = (ShapeColor)item;
                }
                else
                {
                    shapeColor = new ShapeColor();
                    shapeColor.Object = item;
                    shapeColor.Solid = false;
                    shapeColor.Color = Color.Red;
                }

                var type = shapeColor.Object.GetType();
                IShape shape = null;
                Type currentType = type;

                // When the type derives directly from object, it is looked up as is. Otherwise the
                // walk checks each type, then moves up its base classes, and stops below object.
                // For C : B : A with only B registered, the walk finds B on its second pass.
                // Structs such as BoundingBox have ValueType as their base, so they go through the
                // walk and are matched on its first check.
                if (currentType.BaseType == objectType && Shapes.ContainsKey(currentType))
                {
                    shape = Shapes[type];
                }
                else
                {
                    while (currentType.BaseType != objectType)
                    {
                        if (Shapes.ContainsKey(currentType))
                        {
                            shape = Shapes[currentType];
                            break;
                        }
                        currentType = currentType.BaseType;
                        if (currentType.BaseType == objectType && Shapes.ContainsKey(currentType))
                        {
                            shape = Shapes[currentType];
                            break;
                        }
                    }
                }

                // Objects with no matching renderer are skipped without any message.
                if (shape != null)
                {
                    // The effect is shared by all shapes, so vertex colouring is set again for
                    // each shape.
                    BasicEffect.VertexColorEnabled = shape.UseVertexColor;
                    shape.Draw(shapeColor, camera, this, BasicEffect);
                }
            }

            // Clearing the queue means each submission is drawn in one frame only.
            ToDraw.Clear();
        }

        /// <summary>
        /// Matches the exact runtime type only, with no base-class walk, and leaves the depth state
        /// and VertexColorEnabled as they are.
        /// </summary>
        public void Draw(object obj, Color color, ICamera3D camera)
        {
            var type = obj.GetType();

            if (Shapes.ContainsKey(type))
            {
                var shape = Shapes[type];

                BasicEffect.View = camera.View;
                BasicEffect.Projection = camera.Projection;
                BasicEffect.World = Matrix.Identity;

                ShapeColor shapeColor;

                if (obj is ShapeColor)
                {
                    shapeColor = (ShapeColor)obj;
                }
                else
                {
                    shapeColor = new ShapeColor();
                    shapeColor.Color = color;
                    shapeColor.Object = obj;
                }

                shape.Draw(shapeColor, camera, this, BasicEffect);
            }
        }

        /// <summary>
        /// Disposes the effect and creates a new one on the current device; setting Capacity to 0
        /// also frees the queue's backing storage.
        /// </summary>
        public void Reset()
        {
            if (!BasicEffect.IsDisposed)
            {
                BasicEffect.Dispose();
            }

            ToDraw.Clear();
            ToDraw.Capacity = 0;

            DepthStencilState = DepthStencilState.Default;

            BasicEffect = new BasicEffect(Core.Instance.GraphicsDevice);
        }
    }
}
