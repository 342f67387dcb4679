/*
 * Stores a sphere as a float3 center plus a radius.
 */
using Microsoft.Xna.Framework;

namespace Nucleus
{
	public struct bsphere
	{
		public float3 Center;
		public float Radius;
    
		public bsphere( float3 center, float radius )
		{
			this.Center = center;
			this.Radius = radius;
		}

	}
}
