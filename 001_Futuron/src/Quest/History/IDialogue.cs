/*
 * Contract for a dialogue that links to a person, a parent dialogue, and quest and action states,
 * and holds its texts and a finished flag.
 */
using Nucleus;

namespace Futuron.Quest.History
{
	public interface IDialogue : IParentsQuestAndAction, IParentActivatedQuest, IParentActivatedAction, IParentConcluedQuest, IParentConcluedAction
	{
		string ID { get; set; }
		string PersonID { get; set; }
		/// <summary>
		/// ParentConcluedQuestID is also declared in IParentConcluedQuest, so one property serves
		/// both.
		/// </summary>
		string ParentConcluedQuestID { get; set; }
		string ParentDialogueID { get; set; }
		string Title { get; set; }
		DialogueTextCollection DialogueTextCollection { get; set; }
		bool IsFinish { get; set; }
	}
}
