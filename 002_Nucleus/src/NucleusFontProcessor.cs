/*
 * Reads a font from a binary stream in a fixed order. It takes headers, version, name, space width
 * and line spacing, then a greyscale bitmap that becomes a texture, then each character's source
 * rectangle and vertical offset.
 */
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus
{
	public static class NucleusFontProcessor
	{
		public const float Version = 0.1f;

		public static NucleusFont Read(Stream stream)
		{
			var br = new BinaryReader(stream);

			// A stream without the expected headers yields null rather than an exception.
			if (!br.ReadNucleusHeader() || !br.ReadNucleusFont2DHeader())
			{
				return null;
			}

			var version = br.ReadSingle();

			if (version > Version)
			{
				throw new System.Exception("File was saved with a newer version. Cannot load.");
			}

			var fontInfo = new NucleusFontInfo();
			fontInfo.Name = br.ReadString();
			fontInfo.SpaceWidth = br.ReadSingle();
			fontInfo.LineSpacing = br.ReadInt32();


			// bitmap
			int bitmapWidth = br.ReadInt32();
			int bitmapHeight = br.ReadInt32();
			int bitmapSize = br.ReadInt32();
			byte[] bitmapBytes = br.ReadBytes(bitmapSize);

			// create texture
			var colors = new Color[bitmapSize];
			for (int b = 0; b < bitmapSize; b++)
			{
				var byteVal = bitmapBytes[b];
				// Zero bytes become fully transparent; any other value becomes an opaque grey of
				// that intensity.
				if (byteVal == 0)
				{
					colors[b] = new Color(0, 0, 0, 0);
				}
				else
				{
					colors[b] = new Color(byteVal, byteVal, byteVal);
				}
			}
			var bitmap = new Texture2D(Core.Instance.GraphicsDevice, bitmapWidth, bitmapHeight);
			// SetData expects one colour per texel, so bitmapSize must equal width times height.
			bitmap.SetData(colors);

			// characters
			int numChars = br.ReadInt32();
			var chars = new Dictionary<char, NucleusFontChar>(numChars);
			var maxChardYOffset = 0f;
			for (int c = 0; c < numChars; c++)
			{
				char key = br.ReadChar();
				var rect = br.ReadRectangle();
				float offsetY = br.ReadSingle();

				var nfc = new NucleusFontChar();
				nfc.SourceRect = rect;
				nfc.OffsetY = offsetY;

				// Dictionary.Add throws if a character appears twice.
				chars.Add(key, nfc);
				// Tracks the largest height minus offset: a 12-pixel glyph with offset 9 gives 3.
				// With no characters it stays 0.
				var dy = rect.Height - offsetY;
				if(dy > maxChardYOffset)
				{
					maxChardYOffset = dy;
				}
			}

			return new NucleusFont(fontInfo, bitmap, chars, maxChardYOffset);
		}
	}
}
