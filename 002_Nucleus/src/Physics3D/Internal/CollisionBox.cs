/*
 * Builds six oriented quad faces of a box from its Scale and Orientation, then tests a sphere
 * against those faces. Update rebuilds every face from scratch and must run after the object
 * changes, while Intersects only reads the faces built by the last Update. Faces are checked in
 * order from Face0 to Face5, and the first one that reports a hit decides the result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Physics3D.Internal
{
    ///<summary>
    /**
     * The "Face" objects in this class are like AABB, but they are self-contained.
     *
     * This is intended to be used for walls.
     * i.e Face0 (lato direito) = Parede do lado direito.
     */
    ///</summary>
    public class CollisionBox : PhysicObject3D
    {
        public CollisionPlane3D Face0
        { get; protected set; }
        public CollisionPlane3D Face1
        { get; protected set; }
        public CollisionPlane3D Face2
        { get; protected set; }
        public CollisionPlane3D Face3
        { get; protected set; }
        public CollisionPlane3D Face4
        { get; protected set; }
        public CollisionPlane3D Face5
        { get; protected set; }

        /// <summary>
        /// Must be called after changing the Position, Size, and/or the Orientation.
        /// </summary>
        public override void Update()
        {
            base.Update();

            Vector3 Size = Scale;
            // Corners are offsets from the box center. With Scale (2,4,6), HalfSize is (1,2,3), so
            // with identity Orientation a is (1,2,3), b is (1,-2,3) and -a is (-1,-2,-3). No
            // translation is applied; corners are rotated offsets only.
            Vector3 HalfSize = Size / 2f;
            // Only seven corners are stored because the eighth, (-X,-Y,-Z), equals -a: the box is
            // symmetric about its center and a rotation transform is linear.
            Vector3 a, b, c, d, e, f, g;

            a = Vector3.Transform(HalfSize, Orientation);
            b = Vector3.Transform(new Vector3(HalfSize.X, -HalfSize.Y, HalfSize.Z), Orientation);
            c = Vector3.Transform(new Vector3(HalfSize.X, HalfSize.Y, -HalfSize.Z), Orientation);
            d = Vector3.Transform(new Vector3(HalfSize.X, -HalfSize.Y, -HalfSize.Z), Orientation);
            e = Vector3.Transform(new Vector3(-HalfSize.X, HalfSize.Y, -HalfSize.Z), Orientation);
            f = Vector3.Transform(new Vector3(-HalfSize.X, -HalfSize.Y, HalfSize.Z), Orientation);
            g = Vector3.Transform(new Vector3(-HalfSize.X, HalfSize.Y, HalfSize.Z), Orientation);

            //Faces
            CollisionPlane3D box1 = new CollisionPlane3D();
            // Each normal is a rotated local axis, and its four vertices are the corners sharing
            // that axis sign; here a, c, d and b all have +X.
            box1.Normal = Vector3.Transform(new Vector3(1, 0, 0), Orientation);
            box1.Vertex1 = a;
            box1.Vertex2 = c;
            box1.Vertex3 = d;
            box1.Vertex4 = b;

            // Each plane gets its Update only after its normal and vertices are set, and before it
            // is stored.
            box1.Update();

            CollisionPlane3D box2 = new CollisionPlane3D();
            box2.Normal = Vector3.Transform(new Vector3(0, 0, -1), Orientation);
            box2.Vertex1 = c;
            box2.Vertex2 = d;
            box2.Vertex3 = -a;
            box2.Vertex4 = e;

            box2.Update();

            CollisionPlane3D box3 = new CollisionPlane3D();
            box3.Normal = Vector3.Transform(new Vector3(-1, 0, 0), Orientation);
            box3.Vertex1 = -a;
            box3.Vertex2 = f;
            box3.Vertex3 = g;
            box3.Vertex4 = e;

            box3.Update();

            CollisionPlane3D box4 = new CollisionPlane3D();
            box4.Normal = Vector3.Transform(new Vector3(0, 0, 1), Orientation);
            box4.Vertex1 = f;
            box4.Vertex2 = g;
            box4.Vertex3 = a;
            box4.Vertex4 = b;

            box4.Update();

            CollisionPlane3D box5 = new CollisionPlane3D();
            box5.Normal = Vector3.Transform(new Vector3(0, 1, 0), Orientation);
            box5.Vertex1 = g;
            box5.Vertex2 = a;
            box5.Vertex3 = c;
            box5.Vertex4 = e;

            box5.Update();

            CollisionPlane3D box6 = new CollisionPlane3D();
            box6.Normal = Vector3.Transform(new Vector3(0, -1, 0), Orientation);
            box6.Vertex1 = d;
            box6.Vertex2 = -a;
            box6.Vertex3 = f;
            box6.Vertex4 = b;

            box6.Update();

            // Faces are assigned only after all six are built, mapping Face0 to Face5 onto local
            // +X, -Z, -X, +Z, +Y and -Y.
            Face0 = box1;
            Face1 = box2;
            Face2 = box3;
            Face3 = box4;
            Face4 = box5;
            Face5 = box6;
        }

        public bool Intersects(BoundingSphere sphere, out Intersection inter)
        {
            Intersection intersection;
            // The first hit wins. A sphere touching both Face0 and Face3 reports Face0's
            // intersection, not the nearest or deepest one.
            if (Face0.Intersects(sphere, out intersection))
            {
                inter = intersection;
                return true;
            }
            if (Face1.Intersects(sphere, out intersection))
            {
                inter = intersection;
                return true;
            }
            if (Face2.Intersects(sphere, out intersection))
            {
                inter = intersection;
                return true;
            }
            if (Face3.Intersects(sphere, out intersection))
            {
                inter = intersection;
                return true;
            }
            if (Face4.Intersects(sphere, out intersection))
            {
                inter = intersection;
                return true;
            }
            if (Face5.Intersects(sphere, out intersection))
            {
                inter = intersection;
                return true;
            }

            // On a miss, inter carries whatever Face5's test wrote into intersection.
            inter = intersection;
            return false;
        }
    }
}
