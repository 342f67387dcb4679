/*
 * Stores per-culture string values of an ILocalized object's properties in its LocalizedProperties
 * table, keyed by property name and then by culture name. UpdateValues copies the current values
 * of every LocalizationAttribute-marked property into the current culture's entries. GetValue and
 * SetValue read or write one entry, creating any missing table or entry first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Nucleus
{
    public static class LocalizationHelper
    {
        public static LocalizedProperties UpdateValues(ILocalized localized)
        {
            if (localized.LocalizedProperties == null)
                localized.LocalizedProperties = new LocalizedProperties();
            // Inherited attributes count as well; each matching property is cast to string, so a
            // marked property of another type throws InvalidCastException.
            IEnumerable<PropertyInfo> localizedProperties = localized.GetType().GetProperties().Where(p => p.GetCustomAttributes(typeof(LocalizationAttribute), true).Count() > 0);
            LocalizedProperties properties = localized.LocalizedProperties;
            for (int i = 0; i < localizedProperties.Count(); i++)
            {
                PropertyInfo localizationPropertyInfo = localizedProperties.ElementAt(i);
                if (!properties.ContainsKey(localizationPropertyInfo.Name))
                    properties.Add(localizationPropertyInfo.Name, new LocalizedPropertyItem());
                // An existing entry for the current culture is overwritten, so after the call it
                // holds the property's latest value.
                if (!properties[localizationPropertyInfo.Name].ContainsKey(LocalizationManager.CurrentCulture.Name))
                    properties[localizationPropertyInfo.Name].Add(LocalizationManager.CurrentCulture.Name, (string)localizationPropertyInfo.GetValue(localized, null));
                else
                    properties[localizationPropertyInfo.Name][LocalizationManager.CurrentCulture.Name] = (string)localizationPropertyInfo.GetValue(localized, null);
            }
            return localized.LocalizedProperties;
        }
        public static string GetValue(ILocalized localized, string propertyName)
        {
            if (localized.LocalizedProperties == null)
                localized.LocalizedProperties = new LocalizedProperties();
            if (!localized.LocalizedProperties.ContainsKey(propertyName))
                localized.LocalizedProperties.Add(propertyName, new LocalizedPropertyItem());
            // A culture seen for the first time is seeded from the StandardCulture entry when
            // there is one, else with an empty string; the seed is stored, so later reads return
            // it without consulting StandardCulture again.
            if (!localized.LocalizedProperties[propertyName].ContainsKey(LocalizationManager.CurrentCulture.Name))
            {
                localized.LocalizedProperties[propertyName].Add(LocalizationManager.CurrentCulture.Name, string.Empty);
                if (localized.LocalizedProperties[propertyName].ContainsKey(LocalizationManager.StandardCulture))
                    localized.LocalizedProperties[propertyName][LocalizationManager.CurrentCulture.Name] = localized.LocalizedProperties[propertyName][LocalizationManager.StandardCulture];
            }
            return localized.LocalizedProperties[propertyName][LocalizationManager.CurrentCulture.Name];
        }
        public static void SetValue(ILocalized localized, string propertyName,string value)
        {
            if (localized.LocalizedProperties == null)
                localized.LocalizedProperties = new LocalizedProperties();
            if (!localized.LocalizedProperties.ContainsKey(propertyName))
                localized.LocalizedProperties.Add(propertyName, new LocalizedPropertyItem());
            // Only the current culture is written; entries for other cultures keep their values.
            if (!localized.LocalizedProperties[propertyName].ContainsKey(LocalizationManager.CurrentCulture.Name))
                localized.LocalizedProperties[propertyName].Add(LocalizationManager.CurrentCulture.Name, value);
            else
                localized.LocalizedProperties[propertyName][LocalizationManager.CurrentCulture.Name] = value;
        }
    }
}
