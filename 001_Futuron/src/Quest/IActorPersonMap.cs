/*
 * Contract that pairs a name with its collection of quests.
 */
using Nucleus;

namespace Futuron.Quest
{
	public interface IActorPersonMap
	{
		string Name { get; set; }
		QuestCollection Quests { get; set; }
	}
}
