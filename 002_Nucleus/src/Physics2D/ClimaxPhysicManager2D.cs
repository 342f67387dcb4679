/*
 * Steps a small 2D physics world over the objects registered with AddObject; Reset does nothing,
 * so nothing leaves the list. Each Update clears every object's collision info and calls its own
 * Update, but only Box2D objects are moved. A movable box gains gravity times elapsed seconds, is
 * tested against every other Box2D in both argument orders, and has its velocity zeroed on any hit
 * before its position advances. Objects are processed in list order, so earlier boxes have already
 * moved when later ones test against them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics2D
{
    public class ClimaxPhysicManager2D : BaseControl, IPhysicsManager2D
    {
        /// <summary>
        /// Properties of the physics system
        /// </summary>
        public PhysicsProperties2D Properties
        {
            get;
            set;
        }

        private List<PhysicsObject2D> Listao = new List<PhysicsObject2D>();

        public ClimaxPhysicManager2D()
        {
            this.Properties = new PhysicsProperties2D();
            // Positive Y gravity of 10 units per second squared by default.
            this.Properties.Gravity = new Vector2( 0, 10 );
        }

        public void AddObject( PhysicsObject2D ob )
        {
            Listao.Add( ob );
        }

        public void Reset()
        {

        }

        public override void Update()
        {
            base.Update();
            float time = Core.Instance.GameTime.GetElapsedTotalSeconds();
            // For example 0.016 seconds gives a velocity change of (0, 0.16).
            Vector2 grav = this.Properties.Gravity * time;
            for ( int i = 0; i < Listao.Count; i++ )
            {
                PhysicsObject2D ob = Listao[i];
                ob.CollisionInfo.Clear();
                ob.Update( time );
                if ( ob is Box2D )
                {
                    Box2D box = (Box2D)ob;
                    if ( ob.Immovable == false )
                    {
                        ob.LinearVelocity += grav;
                        for ( int j = 0; j < Listao.Count; j++ )
                        {
                            if ( j != i )
                            {
                                PhysicsObject2D o2 = Listao[j];
                                if ( o2 is Box2D )
                                {
                                    Box2D m2 = (Box2D)o2;
                                    Intersection2D intersection;
                                    // Both orders are tried; the intersection recorded is from the
                                    // order that hit.
                                    if ( IntersectionUtil2D.Intersects( box, m2, out intersection ) || IntersectionUtil2D.Intersects( m2, box, out intersection ) )
                                    {
                                        ob.CollisionInfo.Add( intersection );
                                        // Zeroing the velocity before the move below stops a
                                        // colliding box in this frame.
                                        ob.LinearVelocity = Vector2.Zero;
                                    }
                                }
                            }
                        }
                    }
                    // Immovable boxes still move by any velocity they already have.
                    ob.Position += ( ob.LinearVelocity * time );
                }
            }
        }
    }
}
