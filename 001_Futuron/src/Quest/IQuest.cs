/*
 * Contract for a quest with its identity, name, description, type, parent link, active and
 * concluded flags, and actions. ParentQuest is read-only, while ParentQuestID is settable.
 */
using Nucleus;

namespace Futuron.Quest
{
	public interface IQuest
	{
		string ID { get; set; }
		bool Conclued { get; set; }
		string QuestName { get; set; }
		string Description { get; set; }
		IQuest ParentQuest { get; }
		string ParentQuestID { get; set; }
		QuestTypeEnum QuestType { get; set; }
		ActionCollection Actions { get; set; }
		/// <summary>
		/// AddNewAction takes an IAction and returns an IAction.
		/// </summary>
		IAction AddNewAction(IAction action);

		bool IsActive { get; set; }
	}
}
