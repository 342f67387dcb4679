/*
 * Extension methods on BinaryReader that decode XNA math types and check the signature at the
 * start of Nucleus binary files. Each value reader takes its fields from the stream in a fixed
 * order, so data must be read in the same order it was written. The header checks read a fixed run
 * of characters and either return true or throw. They leave the stream just after the signature,
 * where the payload reads continue.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;

namespace Nucleus
{
    public static class BinaryReaderExtensions
    {
        /// <summary>
        /// Reads 16 four-byte floats (64 bytes) row by row, m11 to m44, and passes them to the
        /// Matrix constructor in the same order. The stored layout must therefore be row-major,
        /// with the translation in m41..m43.
        /// </summary>
        public static Matrix ReadMatrix(this BinaryReader reader)
        {
            float m11 = reader.ReadSingle();
            float m12 = reader.ReadSingle();
            float m13 = reader.ReadSingle();
            float m14 = reader.ReadSingle();

            float m21 = reader.ReadSingle();
            float m22 = reader.ReadSingle();
            float m23 = reader.ReadSingle();
            float m24 = reader.ReadSingle();

            float m31 = reader.ReadSingle();
            float m32 = reader.ReadSingle();
            float m33 = reader.ReadSingle();
            float m34 = reader.ReadSingle();

            float m41 = reader.ReadSingle();
            float m42 = reader.ReadSingle();
            float m43 = reader.ReadSingle();
            float m44 = reader.ReadSingle();

            Matrix result = new Matrix(
                 m11,
                 m12,
                 m13,
                 m14,

                 m21,
                 m22,
                 m23,
                 m24,

                 m31,
                 m32,
                 m33,
                 m34,

                 m41,
                 m42,
                 m43,
                 m44);

            return result;
        }

        /// <summary>
        /// Reads 16 bytes as x, y, z, w, with the scalar w last; data stored with w first would be
        /// read into the wrong components.
        /// </summary>
        public static Quaternion ReadQuaternion(this BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            float w = reader.ReadSingle();

            return new Quaternion(x, y, z, w);
        }

        /// <summary>
        /// Reads 12 bytes: three floats in x, y, z order.
        /// </summary>
        public static Vector3 ReadVector3(this BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Reads two 32-bit integers, x then y.
        /// </summary>
        public static Point ReadPoint(this BinaryReader reader)
        {
            int x = reader.ReadInt32();
            int y = reader.ReadInt32();

            return new Point(x, y);
        }

        /// <summary>
        /// Reads four integers (16 bytes) in x, y, width, height order; width and height are used
        /// exactly as stored.
        /// </summary>
        public static Rectangle ReadRectangle(this BinaryReader reader)
        {
            int x = reader.ReadInt32();
            int y = reader.ReadInt32();
            int width = reader.ReadInt32();
            int height = reader.ReadInt32();

            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Checks the four-character signature N, U, K, E. ReadChar decodes with the reader's
        /// encoding, so each character takes one byte only for ASCII text in an encoding such as
        /// the default UTF-8. On a mismatch, all four characters are already consumed when the
        /// exception is thrown.
        /// </summary>
        public static bool ReadNucleusHeader(this BinaryReader reader)
        {
            char m = reader.ReadChar();
            char o = reader.ReadChar();
            char d = reader.ReadChar();
            char e = reader.ReadChar();

            // This is not a nucleus file! Stop right now.
            if (m != 'N' || o != 'U' || d != 'K' || e != 'E')
                throw new Exception("Wrong header, not a Nucleus File.");

            return true;
        }

        /// <summary>
        /// Same pattern with the six-character signature FONT3D; the 2D check below differs only in
        /// its fifth character.
        /// </summary>
        public static bool ReadNucleusFont3DHeader(this BinaryReader reader)
        {
            char f = reader.ReadChar();
            char o = reader.ReadChar();
            char n = reader.ReadChar();
            char t = reader.ReadChar();
            char three = reader.ReadChar();
            char d = reader.ReadChar();

            if (f != 'F' || o != 'O' || n != 'N' || t != 'T' || three != '3' || d != 'D')
                throw new Exception("Wrong header, not a Nucleus File.");
            return true;
        }

        public static bool ReadNucleusFont2DHeader(this BinaryReader reader)
        {
            char f = reader.ReadChar();
            char o = reader.ReadChar();
            char n = reader.ReadChar();
            char t = reader.ReadChar();
            char two = reader.ReadChar();
            char d = reader.ReadChar();

            if (f != 'F' || o != 'O' || n != 'N' || t != 'T' || two != '2' || d != 'D')
                throw new Exception("Wrong header, not a Nucleus File.");
            return true;
        }

        /// <summary>
        /// Checks the five-character signature MODEL.
        /// </summary>
        public static bool ReadNucleusModelHeader(this BinaryReader reader)
        {
            char m = reader.ReadChar();
            char o = reader.ReadChar();
            char d = reader.ReadChar();
            char e = reader.ReadChar();
            char l = reader.ReadChar();

            if (m != 'M' || o != 'O' || d != 'D' || e != 'E' || l != 'L')
                throw new Exception("Wrong header, not a Nucleus Font. You may be trying to load another Nucleus File as a Font.");
            return true;
        }

    }
}
