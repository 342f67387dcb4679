using System;
using System.IO;
using System.Xml;
using System.Linq;
using Microsoft.Xna.Framework;

using Nucleus.Rendering;

namespace Nucleus
{
  /// <summary>
  /// Defines an XMLSerializable object. This object must be able to read and write itself from/to XML.
  /// </summary>
  public interface IXMLSerializable : IResourceControl
  {
    /// <summary>
    /// Called when the Resource Control wants to read itself from the given XmlReader.
    /// </summary>
    void ReadFromXml(XmlReader reader);
    /// <summary>
    /// Called when the Resource Control wants to write itself from the given XmlWriter.
    /// </summary>
    void WriteToXml(XmlWriter writer);
  }
  /// <summary>
  /// Defines a General Game Logic Manager.
  /// </summary>
  public interface IGameLogicManager : IXMLSerializable
  {
    /// <summary>
    /// The object that defines the datafile.
    /// </summary>
    GameLogicFile Datafile { get; set; }

    /// <summary>
    /// Only the signatures are defined here; how keys and names map to stored values is up to each
    /// implementation.
    /// </summary>
    void SaveData();
    string GetValue(string key, string name);
    void SetValue(string key, string name, string value);
    void NewValue(string key, string name, string value);

    /// <summary>
    /// Removes the document stored under the given key.
    /// </summary>
    void RemoveDocument(string key);
  }
  /// <summary>
  /// Defines a File Converter. A File Converter can convert a file of the specified input format into its own specified output format.
  /// </summary>
  public interface IFileConverter : IDisposable
  {
    /// <summary>
    /// Converts.
    /// </summary>
    /// <param name="format"></param>
    /// <returns></returns>
    string GetConvertToFormat(string format);
  }
}
