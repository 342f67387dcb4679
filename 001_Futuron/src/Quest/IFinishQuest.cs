/*
 * Carries a FinishQuestID string that names a quest by its ID.
 */
namespace Futuron.Quest
{
	public interface IFinishQuest
	{
		string FinishQuestID { get; set; }
	}
}
