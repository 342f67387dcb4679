/*
 * Defines a special power with name, clip, range, power, SP cost and a direction mode, plus
 * colliders built from a position.
 */
using System;
using Microsoft.Xna.Framework;

namespace Futuron.Attribute.SpecialForce
{
	public enum PowerDirectionEnum
	{
		Front,
		Global,
		Selected,
		Myself
	}

	public interface IForce
	{
		string Name { get; set; }
		int Clip { get; set; }
		float Range { get; set; }
		float Power { get; set; }
		float SPCost { get; set; }

		/// <summary>
		/// The global collider is a sphere placed by position; the frontal one is a ray from a
		/// position along a direction.
		/// </summary>
		BoundingSphere GetGlobalCollider(Vector3 position);
		Ray GetFrontalCollider(Vector3 position, Vector3 direction);

		PowerDirectionEnum Diretion { get; set; }
	}
}
