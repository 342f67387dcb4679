/*
 * Carries the ID of an active quest as a string.
 */
namespace Futuron.Quest
{
	public interface IQuestActive
	{
		string QuestActiveID { get; set; }
	}
}
