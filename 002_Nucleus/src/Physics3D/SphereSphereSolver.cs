using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Physics3D
{
  /// <summary>
  /// A solver to solve collisions between two spheres.
  /// </summary>
  public class SphereSphereSolver : IPhysicsSolver
  {
    public SphereSphereSolver()
    {
    }

    /// <summary>
    /// Returns the projection of vector u onto vector v.
    /// </summary>
    /// <param name="u"></param>
    /// <param name="v"></param>
    /// <returns></returns>
    Vector3 projectUonV(Vector3 u, Vector3 v)
    {
      Vector3 velocity;
      // Two spheres sharing a centre give a zero v: there is no line to project onto.
      if (v == Vector3.Zero)
        return Vector3.Zero;
      velocity = v * (Vector3.Dot(u, v) / Vector3.Dot(v,v));

      return velocity;
    }

    #region IPhysicsSolver Members
    /// <summary>
    /// Collides A into B, deflecting both.
    /// </summary>
    /// <param name="A"></param>
    /// <param name="B"></param>
    /// <param name="dt"></param>
    public void Solve(IPhysicObject3D A, IPhysicObject3D B, ref float dt)
    {
      // Both objects must be CollisionSphere; any other IPhysicObject3D throws
      // InvalidCastException at these casts.
      Internal.CollisionSphere _A = (Internal.CollisionSphere)A;
      Internal.CollisionSphere _B = (Internal.CollisionSphere)B;
      // This solver is only used on bounding spheres.
      float speed = _A.LinearVelocity.Length();
      // The radius is grown by one frame's worth of speed; the widened sphere is built but the
      // overlap test below uses the unscaled sphere.
      float newSphereRadius = _A.Radius + speed;

      BoundingSphere test = new BoundingSphere(_A.Position, newSphereRadius);
      BoundingSphere otherSphere = _B.Sphere;

      if (otherSphere.Intersects(_A.Sphere))
      {
        _A.Collided(_B);
        // Triggers are told of the hit and then skipped, so a trigger never changes either
        // velocity.
        if (_B.ObjectType == PhysicObjectType.Trigger)
        {
          _B.Collided(_A);
          return;
        }

        // Each new velocity keeps its own speed, gains the other body's component along the line
        // of centres, and loses its own component along that line.
        Vector3 v1 = _A.LinearVelocity;
        v1 += projectUonV(_B.LinearVelocity, _B.Position - _A.Position);
        v1 -= projectUonV(_A.LinearVelocity, _A.Position - _B.Position);

        Vector3 v2 = _B.LinearVelocity;
        v2 += projectUonV(_A.LinearVelocity, _B.Position - _A.Position);
        v2 -= projectUonV(_B.LinearVelocity, _A.Position - _B.Position);

        _A.LinearVelocity = v1;
        _B.LinearVelocity = v2;
      }
    }

    #endregion
  }
}
