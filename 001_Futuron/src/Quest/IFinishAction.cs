/*
 * Carries a FinishActionID string that names an action by its ID.
 */
namespace Futuron.Quest
{
	public interface IFinishAction
	{
		string FinishActionID { get; set; }
	}
}
