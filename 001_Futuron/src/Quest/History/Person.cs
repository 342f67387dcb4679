/*
 * A dialogue speaker with a face image place, whose Name is read and written through
 * LocalizationHelper rather than stored directly.
 */
using Nucleus;

namespace Futuron.Quest.History
{
    [NSerialize]
    public class Person : IPerson, ILocalized
    {
        public Person(string name, string facePlace) : base() 
        {
            // LocalizedProperties is created before Name is assigned, because the Name setter
            // writes through LocalizationHelper. ID keeps the raw name as passed in.
            this.LocalizedProperties = new LocalizedProperties();
            this.ID = name;
            this.Name = name;
            this.FacePlace = facePlace;
        }

        public string FacePlace { get; set; }

        public string ID { get; set; }

        public string Name { get { return LocalizationHelper.GetValue(this, "Name"); } set { LocalizationHelper.SetValue(this, "Name", value); } }

        public LocalizedProperties LocalizedProperties {get;set;}
    }
}
