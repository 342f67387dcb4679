/*
 * Converts a fixed set of engine and XNA value types to tagged text and back. ConvertToString
 * writes a lowercase type tag followed by the value's fields, all joined by ':' and formatted with
 * the invariant culture. ConvertToData splits the text on the same separator and picks the type by
 * testing the tag's leading letters. Controls are handled differently: when an NSerialize with
 * WriteData false is passed, an IControl is written as its ID and read back by searching the live
 * control tree under Core.Instance. The shorter overloads pass a null NSerialize, so they never
 * take that control path.
 */
using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using System.Linq;

namespace Nucleus
{
    /// <summary>
    /// The serialization Util
    /// </summary>
    public static class SerializationUtil
    {
        /// <summary>
        /// Separates the tag from each field. Numbers formatted with the invariant culture never
        /// contain it, but string values can, so the reader has to rejoin them.
        /// </summary>
        public const char Sep = ':';
        /// <summary>
        /// Converts an objet to string
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public static string ConvertToString(object ob)
        {
            string ss;
            // The success flag is dropped here, so an unsupported type yields null rather than an
            // error.
            ConvertToString(ob, null, out ss);
            return ss;
        }
        /// <summary>
        /// Converts to string returns false if fails
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="converted"></param>
        /// <returns></returns>
        public static bool ConvertToString(object ob, out string converted)
        {
            // Passing null for serialize means an IControl falls to the failure branch and this
            // returns false.
            return ConvertToString(ob, null, out converted);
        }
        /// <summary>
        /// Converts to string returns false if fails
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="serialize"></param>
        /// <param name="converted"></param>
        /// <returns></returns>
        public static bool ConvertToString(object ob, NSerialize serialize, out string converted)
        {
            // The invariant culture writes decimals with '.' whatever the machine's locale, so
            // "float:1.5" parses back the same on any system.
            var c = CultureInfo.InvariantCulture;
            // The tests run in this order and stop at the first match. Engine types share a tag
            // with their XNA counterparts: float3 and Vector3 both write "vector3", bbox writes
            // "bbox", float4x4 writes "matrix", so reading gives back the XNA type. Enums are
            // written as their number and read back as int. Plane writes D before its normal.
            // DateTime keeps only day, month, year, hour, minute and second. Example: new
            // Vector2(1, 2.5f) becomes "vector2:1:2.5".
            if (ob is byte2) { byte2 v = (byte2)ob; converted = "byte2" + Sep + v.A.ToString(c) + Sep + v.B.ToString(c); return true; }
            else if (ob is byte4) { byte4 v = (byte4)ob; converted = "byte4" + Sep + v.A.ToString(c) + Sep + v.B.ToString(c) + Sep + v.C.ToString(c) + Sep + v.D.ToString(c); return true; }

            else if (ob is float) { var v = (float)ob; converted = "float" + Sep + v.ToString(c); return true; }
            else if (ob is double) { var v = (double)ob; converted = "double" + Sep + v.ToString(c); return true; }
            else if (ob is decimal) { var v = (decimal)ob; converted = "decimal" + Sep + v.ToString(c); return true; }
            else if (ob is Vector2) { var v = (Vector2)ob; converted = "vector2" + Sep + v.X.ToString(c) + Sep + v.Y.ToString(c); return true; }
            else if (ob is Vector3) { var v = (Vector3)ob; converted = "vector3" + Sep + v.X.ToString(c) + Sep + v.Y.ToString(c) + Sep + v.Z.ToString(c); return true; }
            else if (ob is float3) { var v = (float3)ob; converted = "vector3" + Sep + v.X.ToString(c) + Sep + v.Y.ToString(c) + Sep + v.Z.ToString(c); return true; }
            else if (ob is Vector4) { var v = (Vector4)ob; converted = "vector4" + Sep + v.X.ToString(c) + Sep + v.Y.ToString(c) + Sep + v.Z.ToString(c) + Sep + v.W.ToString(c); return true; }
            else if (ob is Quaternion) { var v = (Quaternion)ob; converted = "quaternion" + Sep + v.X.ToString(c) + Sep + v.Y.ToString(c) + Sep + v.Z.ToString(c) + Sep + v.W.ToString(c); return true; }
            else if (ob is Color) { var v = (Color)ob; converted = "color" + Sep + v.R.ToString(c) + Sep + v.G.ToString(c) + Sep + v.B.ToString(c) + Sep + v.A.ToString(c); return true; }

            else if (ob is byte) { var v = (byte)ob; converted = "byte" + Sep + v.ToString(c); return true; }
            else if (ob is sbyte) { var v = (sbyte)ob; converted = "sbyte" + Sep + v.ToString(c); return true; }
            else if (ob is short) { var v = (short)ob; converted = "short" + Sep + v.ToString(c); return true; }
            else if (ob is ushort) { var v = (ushort)ob; converted = "ushort" + Sep + v.ToString(c); return true; }
            else if (ob is int) { var v = (int)ob; converted = "int" + Sep + v.ToString(c); return true; }
            else if (ob is uint) { var v = (uint)ob; converted = "uint" + Sep + v.ToString(c); return true; }
            else if (ob is long) { var v = (long)ob; converted = "long" + Sep + v.ToString(c); return true; }
            else if (ob is ulong) { var v = (ulong)ob; converted = "ulong" + Sep + v.ToString(c); return true; }
            else if (ob is bool) { var v = (bool)ob; converted = "bool" + Sep + v.ToString(c); return true; }
            else if (ob is string) { var v = (string)ob; converted = "string" + Sep + v.ToString(c); return true; }
            else if (ob is Rectangle) { var v = (Rectangle)ob; converted = "rectangle" + Sep + v.X.ToString(c) + Sep + v.Y.ToString(c) + Sep + v.Width.ToString(c) + Sep + v.Height.ToString(c); return true; }
            else if (ob is Plane) { var v = (Plane)ob; converted = "plane" + Sep + v.D.ToString(c) + Sep + v.Normal.X.ToString(c) + Sep + v.Normal.Y.ToString(c) + Sep + v.Normal.Z.ToString(c) + Sep; return true; }
            else if (ob is BoundingBox) { var v = (BoundingBox)ob; converted = "bbox" + Sep + v.Min.X.ToString(c) + Sep + v.Min.Y.ToString(c) + Sep + v.Min.Z.ToString(c) + Sep + v.Max.X.ToString(c) + Sep + v.Max.Y.ToString(c) + Sep + v.Max.Z.ToString(c); return true; }
            else if (ob is bbox) { var v = (bbox)ob; converted = "bbox" + Sep + v.Min.X.ToString(c) + Sep + v.Min.Y.ToString(c) + Sep + v.Min.Z.ToString(c) + Sep + v.Max.X.ToString(c) + Sep + v.Max.Y.ToString(c) + Sep + v.Max.Z.ToString(c); return true; }
            else if (ob is BoundingSphere) { var v = (BoundingSphere)ob; converted = "bsphere" + Sep + v.Center.X.ToString(c) + Sep + v.Center.Y.ToString(c) + Sep + v.Center.Z.ToString(c) + Sep + v.Radius.ToString(c); return true; }
            else if (ob is bsphere) { var v = (bsphere)ob; converted = "bsphere" + Sep + v.Center.X.ToString(c) + Sep + v.Center.Y.ToString(c) + Sep + v.Center.Z.ToString(c) + Sep + v.Radius.ToString(c); return true; }
            else if (ob is Matrix) { var v = (Matrix)ob; converted = "matrix" + Sep + v.M11.ToString(c) + Sep + v.M12.ToString(c) + Sep + v.M13.ToString(c) + Sep + v.M14.ToString(c) + Sep + v.M21.ToString(c) + Sep + v.M22.ToString(c) + Sep + v.M23.ToString(c) + Sep + v.M24.ToString(c) + Sep + v.M31.ToString(c) + Sep + v.M32.ToString(c) + Sep + v.M33.ToString(c) + Sep + v.M34.ToString(c) + Sep + v.M41.ToString(c) + Sep + v.M42.ToString(c) + Sep + v.M43.ToString(c) + Sep + v.M44.ToString(c); return true; }
            else if (ob is float4x4) { var v = (float4x4)ob; converted = "matrix" + Sep + v.M11.ToString(c) + Sep + v.M12.ToString(c) + Sep + v.M13.ToString(c) + Sep + v.M14.ToString(c) + Sep + v.M21.ToString(c) + Sep + v.M22.ToString(c) + Sep + v.M23.ToString(c) + Sep + v.M24.ToString(c) + Sep + v.M31.ToString(c) + Sep + v.M32.ToString(c) + Sep + v.M33.ToString(c) + Sep + v.M34.ToString(c) + Sep + v.M41.ToString(c) + Sep + v.M42.ToString(c) + Sep + v.M43.ToString(c) + Sep + v.M44.ToString(c); return true; }

            else if (ob is Enum) { var v = (int)ob; converted = "enum" + Sep + v.ToString(c); return true; }
            else if (ob is DateTime) { DateTime v = (DateTime)ob; converted = "datetime" + Sep + v.Day.ToString(c) + Sep + v.Month.ToString(c) + Sep + v.Year.ToString(c) + Sep + v.Hour.ToString(c) + Sep + v.Minute.ToString(c) + Sep + v.Second.ToString(c); return true; }

            else if (((serialize != null && serialize.WriteData == false) && ob is IControl)) { converted = "control" + Sep + ((IControl)ob).ID; return true; }
            else
            {
                // Reached for null and for any type not listed above, including an IControl when
                // no serializer is given or WriteData is true.
                converted = null;
                return false;
            }
        }

        /// <summary>
        /// Converts to data
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="value"></param>
        public static void ConvertToData(string ob, out object value) { ConvertToData(ob, null, out value); }
        /// <summary>
        /// Converts to data
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="value"></param>
        public static void ConvertToData<T>(string ob, out T value) { object vvalue; ConvertToData(ob, null, out vvalue); value = (T)vvalue; }
        /// <summary>
        /// Converts to data
        /// </summary>
        /// <param name="ob"></param>
        public static T ConvertToData<T>(string ob) { object value; ConvertToData(ob, null, out value); return (T)value; }
        /// <summary>
        /// Converts to data
        /// </summary>
        /// <param name="ob"></param>
        public static object ConvertToData(string ob) { object value; ConvertToData(ob, null, out value); return value; }
        /// <summary>
        /// converts a string to data
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="serialize"></param>
        /// <param name="result"></param>
        public static void ConvertToData(string ob, NSerialize serialize, out object result)
        {
            // After the split, parameters[0] is the tag and the fields start at index 1, so
            // "rectangle:1:2:3:4" gives five parts. A null ob throws here.
            var parameters = ob.Split(Sep);
            var c = CultureInfo.InvariantCulture;

            // Tags are told apart by their leading letters rather than compared in full. Each test
            // uses only enough characters to separate tags that share a first letter. The Parse
            // calls throw on malformed numbers, too few fields cause IndexOutOfRangeException, and
            // nothing here catches either.
            if (ob.StartsWith("b"))
            {
                // "byte2" and "byte4" are tested before the plain "byte" fallback, because all
                // three begin with "by".
                if (ob.StartsWith("by"))
                {
                    if (ob.StartsWith("byte2")) { result = new byte2(byte.Parse(parameters[1], c), byte.Parse(parameters[2], c)); return; }
                    else if (ob.StartsWith("byte4")) { result = new byte4(byte.Parse(parameters[1], c), byte.Parse(parameters[2], c), byte.Parse(parameters[3], c), byte.Parse(parameters[4], c)); return; }
                    else { result = byte.Parse(parameters[1], c); return; }
                }
                else if (ob.StartsWith("bo")) { result = bool.Parse(parameters[1]); return; }
                else if (ob.StartsWith("bb")) { result = new BoundingBox(new Vector3(float.Parse(parameters[1], c), float.Parse(parameters[2], c), float.Parse(parameters[3], c)), new Vector3(float.Parse(parameters[4], c), float.Parse(parameters[5], c), float.Parse(parameters[6], c))); return; }
                else if (ob.StartsWith("bs")) { result = new BoundingSphere(new Vector3(float.Parse(parameters[1], c), float.Parse(parameters[2], c), float.Parse(parameters[3], c)), float.Parse(parameters[4], c)); return; }
            }
            else if (ob.StartsWith("c"))
            {
                // Only "col" is matched here. "control" also starts with "c", fails this test and
                // leaves the chain, which is how it reaches the control lookup below.
                if (ob.StartsWith("col")) { result = new Color() { R = byte.Parse(parameters[1], c), G = byte.Parse(parameters[2], c), B = byte.Parse(parameters[3], c), A = byte.Parse(parameters[4], c) }; return; }
            }
            else if (ob.StartsWith("d"))
            {
                // DateTime fields are stored as day, month, year, hour, minute, second, so
                // parameters[3], [2] and [1] are passed as year, month and day. Combinations that
                // are not a valid date, such as day 31 in a 30-day month, throw from the DateTime
                // constructor.
                if (ob.StartsWith("do")) { result = double.Parse(parameters[1], c); return; }
                else if (ob.StartsWith("de")) { result = decimal.Parse(parameters[1], c); return; }
                else if (ob.StartsWith("da")) { var date = new DateTime(int.Parse(parameters[3], c), int.Parse(parameters[2], c), int.Parse(parameters[1], c), int.Parse(parameters[4], c), int.Parse(parameters[5], c), int.Parse(parameters[6], c)); result = date; return; }
            }
            else if (ob.StartsWith("e"))
            { var _v = int.Parse(parameters[1], CultureInfo.InvariantCulture); result = _v; return; }
            else if (ob.StartsWith("f"))
            { result = float.Parse(parameters[1], c); return; }
            else if (ob.StartsWith("i"))
            {
                // Under "i" only the "int" tag is handled. Any other tag starting with "i" falls
                // through and ends as a null result.
                if (ob.StartsWith("int")) { result = int.Parse(parameters[1], c); return; }
            }
            else if (ob.StartsWith("l"))
            { result = long.Parse(parameters[1], c); return; }
            else if (ob.StartsWith("m"))
            { result = new Matrix(float.Parse(parameters[1], c), float.Parse(parameters[2], c), float.Parse(parameters[3], c), float.Parse(parameters[4], c), float.Parse(parameters[5], c), float.Parse(parameters[6], c), float.Parse(parameters[7], c), float.Parse(parameters[8], c), float.Parse(parameters[9], c), float.Parse(parameters[10], c), float.Parse(parameters[11], c), float.Parse(parameters[12], c), float.Parse(parameters[13], c), float.Parse(parameters[14], c), float.Parse(parameters[15], c), float.Parse(parameters[16], c)); return; }
            else if (ob.StartsWith("plane"))
            { result = new Plane(float.Parse(parameters[2], c), float.Parse(parameters[3], c), float.Parse(parameters[4], c), float.Parse(parameters[1], c)); return; }
            else if (ob.StartsWith("q"))
            {
                // The components are assigned in the same X, Y, Z, W order in which
                // ConvertToString writes them.
                result = new Quaternion()
                {
                    X = float.Parse(parameters[1], c),
                    Y = float.Parse(parameters[2], c),
                    Z = float.Parse(parameters[3], c),
                    W = float.Parse(parameters[4], c),
                }; return;
            }
            else if (ob.StartsWith("r"))
            { result = new Rectangle(int.Parse(parameters[1], c), int.Parse(parameters[2], c), int.Parse(parameters[3], c), int.Parse(parameters[4], c)); return; }
            else if (ob.StartsWith("s"))
            {
                // "sb", "sh" and "st" separate sbyte, short and string.
                if (ob.StartsWith("sb")) { result = sbyte.Parse(parameters[1], c); return; }
                else if (ob.StartsWith("sh")) { result = short.Parse(parameters[1], c); return; }
                else if (ob.StartsWith("st"))
                {
                    // A string value may itself contain ':', which Split broke apart. This loop
                    // joins every part after the tag back together with Sep. Example: "string:a:b"
                    // splits into three parts and rebuilds as "a:b", while "string:" yields an
                    // empty string.
                    string result2 = "";
                    for (int i = 1; i < parameters.Length; i++)
                    {
                        string se = parameters[i];
                        result2 += se;
                        // Sep goes only between parts and never after the last one, so no
                        // separator is added at the end.
                        if (i + 1 < parameters.Length)
                        {
                            result2 += Sep;
                        }
                    }
                    result = result2;
                    return;
                }
            }
            else if (ob.StartsWith("u"))
            {
                // "us", "ui" and "ul" separate ushort, uint and ulong.
                if (ob.StartsWith("us")) { result = ushort.Parse(parameters[1], c); return; }
                else if (ob.StartsWith("ui")) { result = uint.Parse(parameters[1], c); return; }
                else if (ob.StartsWith("ul")) { result = ulong.Parse(parameters[1], c); return; }
            }
            else if (ob.StartsWith("v"))
            {
                // Full names are checked here because the three vector tags differ only in their
                // last character.
                if (ob.StartsWith("vector2"))
                { result = new Vector2() { X = float.Parse(parameters[1], c), Y = float.Parse(parameters[2], c), }; return; }
                else if (ob.StartsWith("vector3"))
                { result = new Vector3() { X = float.Parse(parameters[1], c), Y = float.Parse(parameters[2], c), Z = float.Parse(parameters[3], c), }; return; }
                else if (ob.StartsWith("vector4"))
                { result = new Vector4() { X = float.Parse(parameters[1], c), Y = float.Parse(parameters[2], c), Z = float.Parse(parameters[3], c), W = float.Parse(parameters[4], c), }; return; }
            }
            // Reached when no branch above returned: either the tag is unknown, or its first
            // letters matched but the later letters did not. Control references are resolved only
            // in this mode, matching the condition under which ConvertToString writes them.
            if (serialize != null && serialize.WriteData == false)
            {
                if (ob.StartsWith("control"))
                {
                    // The ID that ConvertToString wrote is used as the key to look up in the
                    // control collections.
                    string cname = parameters[1];
                    // Each top-level control is checked by its key, then its whole subtree is
                    // searched before the loop moves on. When IDs repeat, the first match in this
                    // order wins.
                    for (int i = 0; i < Core.Instance.ControlManager.Controls.Count; i++)
                    {
                        var kv = Core.Instance.ControlManager.Controls.ElementAt(i);
                        if (kv.Key == cname) { result = kv.Value; return; }
                        var sd = Search(kv.Value, cname);
                        if (sd != null) { result = sd; return; }

                    }
                }
            }
            // Unknown tags, controls that are not found, and control tags read without a matching
            // serializer all end here as null.
            result = null;
        }

        /// <summary>
        /// Depth-first search over parent's children by key. Each child is compared before its
        /// descendants, and the first match is returned. The parent itself is never compared.
        /// Recursion goes as deep as the control tree is nested.
        /// </summary>
        private static IControl Search(IControl parent, string name)
        {
            for (int j = 0; j < parent.Controls.Count; j++)
            {
                var kvp = parent.Controls.ElementAt(j);
                if (kvp.Key == name) { return kvp.Value; }
                var sx = Search(kvp.Value, name);
                if (sx != null) { return sx; }
            }
            // Null tells the caller to go on to the next sibling or the next top-level control.
            return null;
        }
    }
}
