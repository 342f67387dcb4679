using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Static class responsible for updating a bounding box with needed extension methods
    /// </summary>
    public static class BoundingBoxExtensions
    {
        /// <summary>
        /// Intersection check whether a capsule intersects a box, full box intersection
        /// </summary>
        /// <param name="box"></param>
        /// <param name="capsule"></param>
        /// <returns></returns>
        public static bool Intersects(this BoundingBox box, Physics3D.Internal.CollisionCapsule capsule)
        {
            // The capsule is approximated by a sphere at each end plus an axis-aligned box
            // spanning Start to End grown by the radius; its corners take the smaller and larger
            // of Start and End on each axis.
            BoundingSphere n = new BoundingSphere( capsule.Start, capsule.Radius );
            BoundingSphere m = new BoundingSphere( capsule.End, capsule.Radius );
            BoundingBox cylinder = new BoundingBox( Vector3.Min( capsule.Start, capsule.End ) - new Vector3( capsule.Radius ), Vector3.Max( capsule.Start, capsule.End ) + new Vector3( capsule.Radius ) );
            // Any one of the five tests passing counts as a hit, so the result can report contact
            // where the true capsule surface does not reach the box.
            if ( box.Contains( capsule.Start ) != ContainmentType.Disjoint
              || box.Contains( capsule.End ) != ContainmentType.Disjoint
              || box.Intersects( n ) || box.Intersects( m ) || box.Intersects( cylinder ) ) return true;
            return false;
        }

        /// <summary>
        /// Tests if the specified line intersects the box
        /// </summary>
        /// <param name="box">the <see cref="BoundingBox"/></param>
        /// <param name="line1">first line end vector point</param>
        /// <param name="line2">last line end vector point</param>
        /// <returns>true if line intesect box</returns>
        public static bool Intersects( this BoundingBox box, Vector3 line1, Vector3 line2 )
        {
            // The hit point is discarded; this overload only answers whether the segment touches
            // the box.
            Vector3 Hit = new Vector3();
            return box.Intersects( line1, line2, ref Hit );
        }

        /// <summary>
        /// Tests if the specified line intersects the box and gets the point of intersection
        /// </summary>
        /// <param name="box">the <see cref="BoundingBox"/></param>
        /// <param name="line1">first line end vector point</param>
        /// <param name="line2">last line end vector point</param>
        /// <param name="Hit">the expected point of intersection</param>
        /// <returns>true if line intesect box and the point of intersection as reference ex</returns>
        public static bool Intersects( this BoundingBox box, Vector3 line1, Vector3 line2, ref Vector3 Hit )
        {
            //Check for point inside box, trivial reject, and bounding   
            if ( ( line2.X < box.Min.X ) && ( line1.X < box.Min.X ) )
                return false; if ( ( line2.X > box.Max.X ) && ( line1.X > box.Max.X ) )
                return false; if ( ( line2.Y < box.Min.Y ) && ( line1.Y < box.Min.Y ) )
                return false; if ( ( line2.Y > box.Max.Y ) && ( line1.Y > box.Max.Y ) )
                return false; if ( ( line2.Z < box.Min.Z ) && ( line1.Z < box.Min.Z ) )
                return false; if ( ( line2.Z > box.Max.Z ) && ( line1.Z > box.Max.Z ) )
                return false;

            // An endpoint strictly inside the box is reported as the hit itself, with no face
            // crossing computed.
            if ( ( line1.X > box.Min.X ) && ( line1.X < box.Max.X ) && ( line1.Y > box.Min.Y ) && ( line1.Y < box.Max.Y ) && ( line1.Z > box.Min.Z ) && ( line1.Z < box.Max.Z ) )
            {
                Hit = line1;
                return true;
            }

            // Each face plane is tried in turn, min faces before max faces; the first crossing
            // that lies inside that face wins, so Hit is the first face found in this order, not
            // the nearest to line1.
            if ( ( GetIntersection( line1.X - box.Min.X, line2.X - box.Min.X, line1, line2, ref Hit ) && InBox( Hit, box.Min, box.Max, 1 ) )
              || ( GetIntersection( line1.Y - box.Min.Y, line2.Y - box.Min.Y, line1, line2, ref Hit ) && InBox( Hit, box.Min, box.Max, 2 ) )
              || ( GetIntersection( line1.Z - box.Min.Z, line2.Z - box.Min.Z, line1, line2, ref Hit ) && InBox( Hit, box.Min, box.Max, 3 ) )
              || ( GetIntersection( line1.X - box.Max.X, line2.X - box.Max.X, line1, line2, ref Hit ) && InBox( Hit, box.Min, box.Max, 1 ) )
              || ( GetIntersection( line1.Y - box.Max.Y, line2.Y - box.Max.Y, line1, line2, ref Hit ) && InBox( Hit, box.Min, box.Max, 2 ) )
              || ( GetIntersection( line1.Z - box.Max.Z, line2.Z - box.Max.Z, line1, line2, ref Hit ) && InBox( Hit, box.Min, box.Max, 3 ) ) )
                return true;

            return false;
        }

        /// <summary>
        /// Get if interescts the box plane, and the point of intersection
        /// </summary>
        /// <param name="fDst1"></param>
        /// <param name="fDst2"></param>
        /// <param name="P1"></param>
        /// <param name="P2"></param>
        /// <param name="Hit"></param>
        /// <returns></returns>
        public static bool GetIntersection( float fDst1, float fDst2, Vector3 P1, Vector3 P2, ref Vector3 Hit )
        {
            // Distances with the same sign, or a zero product, mean both ends are on one side of
            // the plane or one end lies exactly on it, so no crossing is reported.
            if ( ( fDst1 * fDst2 ) >= 0.0f ) return false;
            if ( fDst1 == fDst2 ) return false;
            // Linear interpolation by the signed distances: with fDst1 = -1 and fDst2 = 3 the
            // factor is 1/4, so Hit lies a quarter of the way from P1 to P2.
            Hit = P1 + ( P2 - P1 ) * ( -fDst1 / ( fDst2 - fDst1 ) );
            return true;
        }

        /// <summary>
        /// Returns true if the hit point lies within the box bounds on the two axes other than the given one
        /// </summary>
        /// <param name="Hit"></param>
        /// <param name="B1"></param>
        /// <param name="B2"></param>
        /// <param name="Axis"></param>
        /// <returns></returns>
        public static bool InBox(Vector3 Hit, Vector3 B1, Vector3 B2, int Axis)
        {
            // Axis 1, 2 and 3 mean X, Y and Z; comparisons are strict, so a hit exactly on a box
            // edge is rejected. Any other axis value always returns false.
            if ( Axis == 1 && Hit.Z > B1.Z && Hit.Z < B2.Z && Hit.Y > B1.Y && Hit.Y < B2.Y ) return true;
            if ( Axis == 2 && Hit.Z > B1.Z && Hit.Z < B2.Z && Hit.X > B1.X && Hit.X < B2.X ) return true;
            if ( Axis == 3 && Hit.X > B1.X && Hit.X < B2.X && Hit.Y > B1.Y && Hit.Y < B2.Y ) return true;
            return false;
        }
    }
}
