/*
 * Contract for a quest action: quest link, concluded flag, name, type and world position; Quest is
 * read-only.
 */
using Nucleus;
using Microsoft.Xna.Framework;

namespace Futuron.Quest
{
	public interface IAction
	{
		string ID { get; set; }
		IQuest Quest { get; }
		string ParentQuestID { get; set; }
        bool Conclued { get; set; }
		string ActionName { get; set; }
		ActionTypeEnum ActionType { get; set; }
		Vector3 Position { get; set; }
	}
}
