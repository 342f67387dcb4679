using System;
using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
  /// <summary>
  /// Default language manager.
  /// The language definition file that describes what languages the game supports needs to be set up as an external data file
  /// (as it exists in the demo platformer).
  /// </summary>
  public class DefaultLanguageManager : ILanguageManager
  {
    /// <summary>
    /// The default culture. This must always be valid because sometimes the Culture.CurrentCulture isn't accurate or supported,
    /// such as on the Xbox 360 you select your language in the dashboard and have no way to know what the current culture is set as.
    /// </summary>
    public static string StandardCulture = "en-us";

    #region Properties
    /// <summary>
    /// The language definition file.
    /// </summary>
    public LanguageFile Data { get; set; }
    /// <summary>
    /// All the indexed language databases.
    /// </summary>
    public Dictionary<string, string> Cultures { get; protected set; }
    /// <summary>
    /// The default culture string.
    /// </summary>
    public string DefaultCulture
    {
      get { return StandardCulture; }
      set { StandardCulture = value; }
    }

    #endregion

    public DefaultLanguageManager()
    {
      Cultures = new Dictionary<string, string>();
    }
    /// <summary>
    /// Adds a culture (profile) to the list of valid data files. This manager will then know it exists in memory.
    /// </summary>
    /// <param name="culture"></param>
    /// <param name="path"></param>
    public void AddCulture(string culture, string path)
    {
      // Keys are stored lower-case so they match the lower-cased culture name; adding the same
      // culture twice throws ArgumentException.
      Cultures.Add(culture.ToLower(), path);
    }
    /// <summary>
    /// Loads the language from the culture indicated by the system's current profile culture settings.
    /// </summary>
    public void LoadLanguage()
    {
      // With no cultures registered nothing is loaded and Data stays null, so the getters below
      // would fail.
      if (Cultures == null || Cultures.Count == 0)
        return;

      var cult = System.Globalization.CultureInfo.CurrentCulture;

      // Get the culture name in the form of xx-xx.
      var checkstring = cult.Name.ToLower();

      // If an exact match exists, then we got something w/ the culture name in it.
      // Just use that.
      if (Cultures.ContainsKey(checkstring))
      {
        // Load it.
        LoadLanguage(checkstring);
        return;
      }
      else
      {
        // It might be that an exact match of xx-xx wasn't found, but a partial match of xx might have been found.
        // Don't worry the way the project is set up this shouldn't be a problem unless too many languages are supported.
        // The invariant culture (a machine with no locale) has an empty name and matches nothing.
        var partialString = checkstring.Length < 2 ? null : checkstring.Remove(2, checkstring.Length - 2);
        // Find the matching string by iterating through the cultures and checking the match.
        for (int i = 0; i < Cultures.Count; i++)
        {
          // Get the index of the key as a string
          var key = Cultures.Keys.ElementAt(i);

          // See if the cultures start with the first part of the culture name (xx part of the xx-xx culture).
          if (partialString != null && key.StartsWith(partialString))
          {
            // Load it if so.
            LoadLanguage(key); return;
          }
        }

        // Otherwise we didn't match anything so load the default - standard english (en-us).
        LoadLanguage(DefaultCulture);
      }
    }
    /// <summary>
    /// Force loads a given culture. Text updates not made until the next game update frame.
    /// </summary>
    /// <param name="culture"></param>
    public void LoadLanguage(string culture)
    {
      // The culture must match a registered key exactly, which is lower-case, or this throws
      // KeyNotFoundException.
      var filename = Cultures[culture];

      Data = Core.Instance.ContentManager.LoadLanguageFile(filename);
    }
    /// <summary>
    /// Gets a culture specific string from a given database and ID.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="ID"></param>
    /// <returns></returns>
    public string GetString(string key, string ID)
    {
      // An unknown database key or ID throws KeyNotFoundException rather than returning null.
      return Data.Databases[key].Data[ID].Value;
    }
    /// <summary>
    /// Gets a culture specific data entry from a given database and ID.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="ID"></param>
    /// <returns></returns>
    public LanguageData GetData(string key, string ID)
    {
      return Data.Databases[key].Data[ID];
    }
    /// <summary>
    /// Gets a given language database.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public LanguageDatabase GetDatabase(string key)
    {
      return Data.Databases[key];
    }
    /// <summary>
    /// Resets the language manager.
    /// </summary>
    public void Reset()
    {
    }
    /// <summary>
    /// Disposes the language manager.
    /// </summary>
    public void Dispose()
    {
      Cultures.Clear();
      Cultures = null;

      Data = null;
      DefaultCulture = null;
      // Clears the static default, so every manager instance loses it, not just this one.
      StandardCulture = null;
    }
  }
}
