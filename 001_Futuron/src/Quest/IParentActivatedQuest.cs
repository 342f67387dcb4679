
/*
 * Adds a parent activated quest ID to the shared quest-link, active and finish IDs.
 */
namespace Futuron.Quest
{
	public interface IParentActivatedQuest: IQuestVinculated, IQuestActive , IFinishAction , IFinishQuest
	{
		string ParentActivatedQuestID { get; set; }
	}
}
