
/*
 * Adds a parent concluded action ID to the shared quest-link, active and finish IDs.
 */
namespace Futuron.Quest
{
	public interface IParentConcluedAction: IQuestVinculated, IQuestActive , IFinishAction , IFinishQuest
	{
		string ParentConcluedActionID { get; set; }
	}
}
