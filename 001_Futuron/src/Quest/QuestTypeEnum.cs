/*
 * Classifies a quest as principal or secondary, the same values as ActionTypeEnum.
 */
namespace Futuron.Quest
{
	public enum QuestTypeEnum
	{
		Principal,
		Secundary
	}
}
