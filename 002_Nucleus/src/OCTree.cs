/*
 * Defines a small record of a start byte, index and depth with a per-instance GUID string ID, and
 * a reflection helper that copies public property values from one object onto another by matching
 * property names.
 */
namespace Nucleus
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using System;
    using Microsoft.Xna.Framework.Input;

    public class OCTreeIndice
    {
        public long StartByte;
        public int Index;
        public int Depth;

        /// <summary>
        /// Each new instance gets a fresh GUID string, so two indices with equal fields still have
        /// different IDs.
        /// </summary>
        public string ID = Guid.NewGuid().ToString();
    }

    public static class ObjectExtension
    {
        public static void CopyProperties(this object entity, object entityToCopy, params string[] ignoredProperties)
        {
            if (entity != null)
            {
                var entityToUpdateProperties =
                    entityToCopy.GetType().GetProperties().Where(p => !ignoredProperties.Any(i => i == p.Name));

                var baseObjectProperties = entity.GetType().GetProperties();

                for (int i = 0; i < entityToUpdateProperties.Count(); i++)
                {
                    var propertyToUpdate = entityToUpdateProperties.ElementAt(i);

                    for (int j = 0; j < baseObjectProperties.Count(); j++)
                    {
                        var property = baseObjectProperties.ElementAt(j);
                        if (property.Name == propertyToUpdate.Name)
                        {
                            if (property.CanWrite)
                            {
                                var valueInstance = propertyToUpdate.GetValue(entityToCopy, null);

                                if (valueInstance != null)
                                {

                                    // A value is copied only when the target has a writable
                                    // property of the same name, the source value is not null, and
                                    // the value is neither an IEnumerator nor an ICollection, so
                                    // collections keep the target's own instance.
                                    if (!(valueInstance is System.Collections.IEnumerator) && !(valueInstance is System.Collections.ICollection))
                                    {
                                        property.SetValue(entity, valueInstance, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
