/*
 * Contract for an actor that holds a collection of quests.
 */
using Nucleus;

namespace Futuron.Quest
{
	public interface IQuestInActor
	{
		QuestCollection Quests { get; set; }
	}
}
