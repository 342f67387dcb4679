/*
 * A serializable map from each dialogue's ID string to its IDialogue.
 */
using Nucleus;
using System.Collections.Generic;
using System.Collections.Generic;
namespace Futuron.Quest.History
{
    [NSerialize]
    public class DialogueCollection : Dictionary<string, IDialogue>
    {

    }
}
