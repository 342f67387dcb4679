namespace Futuron.Quest
{
	/// <summary>
	/// Marks an object that is linked to a quest.
	/// </summary>
	public interface IQuestVinculated
	{
	}
}
