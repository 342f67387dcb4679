using System;
using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
  /// <summary>
  /// Defines a String Compression Rule.
  /// </summary>
  public class NZCompressionRule
  {
    /// <summary>
    /// Start, Value and Times are plain fields with no checks on them.
    /// </summary>
    public int Start;
    public byte Value;
    public int Times;
  }
  public static class NucleusFileConverter
  {
    /// <summary>
    /// The format in which the converter will output nucleus textures.
    /// </summary>
    public static readonly string NucleusImageFormat = "ntex";

    /// <summary>
    /// The supported image formats.
    /// </summary>
    public static readonly string[] SupportedImageFormats = { "png", "bmp", "jpg", "jpeg" };

    /// <summary>
    /// Called to get the file conversion format for a given format of file. If the format is not supported, a NotImplementedException is thrown.
    /// </summary>
    /// <param name="format"></param>
    /// <returns></returns>
    public static string GetConvertToFormat(string format)
    {
      // Matching ignores case and any leading dots or spaces, so ".PNG" becomes "png".
      var lower = format.ToLower();

      // Leading dots and spaces are removed one at a time, so "..jpg" becomes "jpg"; trailing
      // characters are kept.
      while (lower.StartsWith(".") || lower.StartsWith(" "))
        lower = lower.Remove(0, 1);

      if (SupportedImageFormats.Contains(lower))
        return NucleusImageFormat;

      // Unsupported formats throw here rather than returning null; an empty string also ends up
      // here.
      throw new NotImplementedException();
    }
  }
}
