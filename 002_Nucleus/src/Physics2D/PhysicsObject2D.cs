/*
 * Gives 2D physics objects a position that stays tied to an integer bounds rectangle, along with
 * mass, velocities and a list of collision results. Box2D derives from it and works out its four
 * corner points from its bounds, origin and rotation. Update recomputes those corners, so it has
 * to run again after Position, Bounds or Rotation change for the corners to follow.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nucleus.Physics2D {
	public class PhysicsObject2D {

		private Vector2 position;
		private Rectangle bounds;

		public int Mass { get; set; }
		/// <summary>
		/// Setting Position truncates X and Y to whole pixels for the bounds but keeps the
		/// fractional vector, so (3.7, 2.2) gives a bounds corner of (3, 2).
		/// </summary>
		public Vector2 Position { get { return position; } set { position = value; bounds = new Rectangle((int)value.X, (int)value.Y, bounds.Width, bounds.Height); } }
		/// <summary>
		/// Setting Bounds moves Position to the rectangle's top-left, which drops any fraction held
		/// before.
		/// </summary>
		public Rectangle Bounds { get { return bounds; } set { bounds = value;position = new Vector2(value.X, value.Y); } }
		public Vector2 LinearVelocity { get; set; }
		public float AngularVelocity { get; set; }
		/// <summary>
		/// This public field stays null on the base class; Box2D creates an empty list.
		/// </summary>
		public List<Intersection2D> CollisionInfo;
		public bool Immovable { get; set; }

		public virtual void Update(float dt) {
		}
	}

	public class Box2D : PhysicsObject2D{

		public Vector2 Origin;
		public Vector2 UpperLeft { get; set; }
		public Vector2 UpperRight { get; set; }
		public Vector2 LowerLeft { get; set; }
		public Vector2 LowerRight { get; set; }
		public float Rotation{ get; set; }
		public Box2D(Vector2 position, int width, int height, float rotation){
			CollisionInfo = new List<Intersection2D>();
			this.Rotation = rotation;
			this.Bounds = RectangleUtil.FromVector2(position, width, height);

			// This uses integer division, so a width of 5 gives an origin X of 2, not 2.5.
			this.Origin = new Vector2(width/2, height/2);
			// Update(0) fills the corner properties so they are set as soon as construction ends.
			this.Update(0f);
		}
		
		public override void Update(float dt) {
			Vector2 pos = Vector2.Zero;

			//UpperLeft
			pos = new Vector2(this.Bounds.Left, this.Bounds.Top);
			// Each corner is its rectangle corner plus the offset returned by RotatePoint, minus
			// Origin; only the signs of the origin passed in differ from corner to corner.
			this.UpperLeft = pos + Vector2Util.RotatePoint(Vector2.Zero, this.Origin, this.Rotation) - this.Origin;

			//UpperRight
			pos = new Vector2(this.Bounds.Right, this.Bounds.Top);
			this.UpperRight = pos + Vector2Util.RotatePoint(Vector2.Zero, new Vector2(-this.Origin.X, this.Origin.Y), this.Rotation) - this.Origin;

			//LowerLeft
			pos = new Vector2(this.Bounds.Left, this.Bounds.Bottom);
			this.LowerLeft = pos + Vector2Util.RotatePoint(Vector2.Zero, new Vector2(this.Origin.X, -this.Origin.Y), this.Rotation) - this.Origin;

			//LowerRight
			pos = new Vector2(this.Bounds.Right, this.Bounds.Bottom);
			this.LowerRight = pos + Vector2Util.RotatePoint(Vector2.Zero, -this.Origin, this.Rotation) - this.Origin;
		}
	}
}
