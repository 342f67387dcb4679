
/*
 * Adds a parent concluded quest ID to the shared quest-link, active and finish IDs.
 */
namespace Futuron.Quest
{
	public interface IParentConcluedQuest: IQuestVinculated, IQuestActive , IFinishAction , IFinishQuest
	{
		string ParentConcluedQuestID { get; set; }
	}
}
