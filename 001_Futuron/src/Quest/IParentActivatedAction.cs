
/*
 * Adds a parent activated action ID to the shared quest-link, active and finish IDs.
 */
namespace Futuron.Quest
{
	public interface IParentActivatedAction : IQuestVinculated, IQuestActive , IFinishAction , IFinishQuest
	{
		string ParentActivatedActionID { get; set; }
	}
}
