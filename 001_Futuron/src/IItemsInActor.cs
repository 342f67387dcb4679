/*
 * Contract for an actor that carries an item collection together with its equipment settings.
 */
using Nucleus;
using Futuron.Attribute;
namespace Futuron
{
	public interface IItemsInActor
	{
		ItemCollection Items { get; set; }
		IEquipamentSettings EquipamentSettings { get; set; }
	}
}
