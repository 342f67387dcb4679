using Microsoft.Xna.Framework;

namespace Nucleus.Physics3D {
	/// <summary>
	/// Plain value holders with no logic of their own.
	/// </summary>
	public class PhysicsMaterial{
		//Espcify the physical element's friction, bouncing etc
		//Unset variables means 0.0f
		public float StaticFriction { get; set; }
		public float KineticFriction { get; set; }
	}
	public class PhysicObjectStatus{
		//Kepep here a list of status states
		public bool HasGroundSupport { get; set; }

	}
}
