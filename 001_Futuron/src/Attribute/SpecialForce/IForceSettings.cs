/*
 * Contract holding a character's available special forces and the two currently selected ones.
 */
using System;

namespace Futuron.Attribute.SpecialForce
{
	public interface IForceSettings
	{
		ForceCollection Specials { get; set; }
		IForce SelectedForce1 { get; set; }
		IForce SelectedForce2 { get; set; }
	}
}
