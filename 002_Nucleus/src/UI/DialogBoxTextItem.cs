namespace Nucleus.UI
{
    public class DialogBoxTextItem
    {
        public string Text { get; set; }

        /// <summary>
        /// A generic tag used to store some extra information
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Identifier for the item; nothing here requires it to be unique.
        /// </summary>
        public string ID { get; set; }
    }
}
