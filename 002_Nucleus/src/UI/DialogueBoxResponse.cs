/*
 * A serializable dialogue choice with a fresh GUID string as its ID for each instance, a Tag for
 * caller data, and Text read and written through LocalizationHelper under the key "Text" instead
 * of a backing field.
 */
using System;

namespace Nucleus.UI
{
    [NSerialize]
    public class DialogueBoxResponse : ILocalized
    {
        public object Tag {get;set;}

        public DialogueBoxResponse()
        {
            ID = Guid.NewGuid().ToString();
            LocalizedProperties = new LocalizedProperties();
        }

        public string ID { get; set; }
        
        public string Text
        {
            get{return LocalizationHelper.GetValue(this, "Text");}
            set{LocalizationHelper.SetValue(this, "Text", value);}
        }

        #region ILocalized implementation
        public LocalizedProperties LocalizedProperties { get; set; }
        #endregion
    }
}
