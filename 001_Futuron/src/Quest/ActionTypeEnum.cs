/*
 * Marks a quest action as principal or secondary, the same values as QuestTypeEnum.
 */
namespace Futuron.Quest
{
	public enum ActionTypeEnum
	{
		Principal,
		Secundary
	}
}
