/*
 * Dictionary of dialogue box responses keyed by string, tagged with NSerialize.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Nucleus.UI {
    [NSerialize]
    public class DialogueBoxResponses : Dictionary<string, DialogueBoxResponse> {
    }
}
