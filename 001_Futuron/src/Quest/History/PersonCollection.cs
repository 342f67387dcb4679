/*
 * Stores Person objects by ID and keeps a second map by name for GetByName, which returns null for
 * an unknown name. Add ignores a person whose ID is already present. A new ID with a name already
 * in use throws from ListByNames.Add before base.Add, so neither map changes.
 */
using System.Collections.Generic;
using Nucleus;

namespace Futuron.Quest.History
{
    [NSerialize]
    public class PersonCollection : Dictionary<string, Person>
    {
        public PersonCollection():base()
        {
            this.ListByNames = new Dictionary<string, Person>();
        }
        public Dictionary<string, Person> ListByNames { get; set; }

        public Person GetByName(string name)
        {
            if (ListByNames.ContainsKey(name))
            {
                return ListByNames[name];
            }
            return null;
        }

        public Person Add(Person person)
        {
            if (!this.ContainsKey(person.ID))
            {
                ListByNames.Add(person.Name, person);
                base.Add(person.ID, person);
            }
            return person;
        }
    }
}
