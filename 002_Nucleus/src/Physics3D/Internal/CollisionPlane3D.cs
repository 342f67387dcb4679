using Microsoft.Xna.Framework;
using Nucleus;

namespace Nucleus.Physics3D.Internal
{
    /// <summary>
    /// A flat quad stored as four corners in order round it. Collision treats it as two
    /// triangles, (1,2,3) and (1,3,4).
    /// </summary>
    public struct CollisionPlane3D
    {
        public Vector3 Vertex1;
        public Vector3 Vertex2;
        public Vector3 Vertex3;
        public Vector3 Vertex4;
        public Vector3 Normal;
        public Vector3 CenterPosition;

        /// <summary>
        /// Corners are placed at plus and minus Scale.X and Scale.Y in the plane's own space. For
        /// example, a Scale of (1,2,0) gives a 2 by 4 quad facing along normal.
        /// </summary>
        public static CollisionPlane3D CalculateFromPlane(Vector3 CenterPosition, Vector3 normal, Vector3 Scale)
        {
            // Rotation only: the corners below add the centre themselves.
            Matrix rotmat = MatrixUtil.LookAt(Vector3.Zero, normal);
            //http://www.gamedev.net/topic/155260-rotate-outside-the-origin/
            Vector3 V1 = CenterPosition + Vector3.Transform(new Vector3(Scale.X, Scale.Y, 0f), rotmat);
            Vector3 V2 = CenterPosition + Vector3.Transform(new Vector3(Scale.X, -Scale.Y, 0f), rotmat);
            Vector3 V3 = CenterPosition + Vector3.Transform(new Vector3(-Scale.X, -Scale.Y, 0f), rotmat);
            Vector3 V4 = CenterPosition + Vector3.Transform(new Vector3(-Scale.X, Scale.Y, 0f), rotmat);

            return new CollisionPlane3D { Vertex1 = V1, Vertex2 = V2, Vertex3 = V3, Vertex4 = V4, Normal = normal, CenterPosition = CenterPosition };
        }

        /// <summary>
        /// Must be called after the vertices are moved so that the center stays their average.
        /// </summary>
        public void Update()
        {
            CenterPosition = (Vertex1 + Vertex2 + Vertex3 + Vertex4) / 4;
        }

        /// <summary>
        /// Returns the point on triangle abc that is closest to p. It first tests the vertex
        /// regions, then the edge regions, and otherwise projects p onto the face using barycentric
        /// weights.
        /// </summary>
        public Vector3 ClosestPtPointTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c) //http://realtimecollisiondetection.net/blog/?p=103
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 bc = c - b;

            float snom = Vector3.Dot(p - a, ab);
            float sdenom = Vector3.Dot(p - b, a - b);

            float tnom = Vector3.Dot(p - a, ac);
            float tdenom = Vector3.Dot(p - c, a - c);

            if (snom <= 0.0f && tnom <= 0.0f)
                return a; // Vertex region early out

            float unom = Vector3.Dot(p - b, bc);
            float udenom = Vector3.Dot(p - c, b - c);

            if (sdenom <= 0.0f && unom <= 0.0f)
                return b; // Vertex region early out

            if (tdenom <= 0.0f && udenom <= 0.0f)
                return c;

            // Check if P in edge region of AB
            Vector3 n = Vector3.Cross(b - a, c - a);
            float vc = Vector3.Dot(n, Vector3.Cross(a - p, b - p));

            if (vc <= 0.0f && snom >= 0.0f && sdenom >= 0.0f)
                return a + snom / (snom + sdenom) * ab;

            float va = Vector3.Dot(n, Vector3.Cross(b - p, c - p));
            // Check if P in edge region of BC
            if (va <= 0.0f && unom >= 0.0f && udenom >= 0.0f)
                return b + unom / (unom + udenom) * bc;

            float vb = Vector3.Dot(n, Vector3.Cross(c - p, a - p));

            // Check if P in edge region of CA
            if (vb <= 0.0f && tnom >= 0.0f && tdenom >= 0.0f)
                return a + tnom / (tnom + tdenom) * ac;

            float u = va / (va + vb + vc);
            float v = vb / (va + vb + vc);
            float w = 1.0f - u - v; // = vc / (va + vb + vc);
            return u * a + v * b + w * c;
        }

        /// <summary>
        /// The second triangle is only tested when the first one misses. Depth is the distance from
        /// the center to the closest point, not how far the sphere penetrates.
        /// </summary>
        public bool Intersects(BoundingSphere sphere, out Intersection inter)
        {
            bool result = false;
            Vector3 closest = ClosestPtPointTriangle(sphere.Center, Vertex1, Vertex2, Vertex3);
            Vector3 closest2 = ClosestPtPointTriangle(sphere.Center, Vertex1, Vertex3, Vertex4);
            Vector3 v = closest - sphere.Center;
            float distancesquared = sphere.Radius * sphere.Radius;
            result = Vector3.Dot(v, v) <= distancesquared;

            if (result == false)
            {
                v = closest2 - sphere.Center;
                result = Vector3.Dot(v, v) <= distancesquared;
            }

            if (result)
            {
                inter = new Intersection();
                inter.Normal = Normal;
                inter.Depth = v.Length();
            }
            else
            {
                inter = new Intersection();
            }
            return result;
        }
    }
}
