namespace Futuron.Quest
{
	/// <summary>
	/// Marks an object whose parents are quests and actions.
	/// </summary>
	public interface IParentsQuestAndAction
	{
	}
}
