/*
 * Helpers for building arrays. One writes an array out as C# declaration text. The others generate
 * grids of points by stepping from a start position along two or three offset vectors, skipping
 * points already produced.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nucleus
{
    public static class ArrayUtil
    {
        /// <summary>
        /// Uses the short type name and each element's ToString, joined by commas with no spaces:
        /// an int array {1, 2} named a gives "Int32[] a = new Int32[2] {1,2 };". A null element
        /// throws on ToString.
        /// </summary>
        public static string ConvertArrayToCSHarpCode<T>(T[] array, string name)
        {
            Type type = typeof(T);
            string typeName = type.Name;
            string api = typeName + "[] " + name + " = new " + typeName + "[" + array.Length + "] {";
            for (int i = 0; i < array.Length; i++)
            {
                api += array[i].ToString();
                if (i != array.Length - 1)
                {
                    api += ",";
                }
            }
            api += " };";
            return api;
        }

        /// <summary>
        /// Rows start one step from position, so position itself is not included. The column index
        /// starts at 0, so the first column repeats the row point and the Contains check drops it.
        /// Start (0,0), two rows of step (1,0) and two columns of step (0,1) give (1,0), (1,1),
        /// (2,0), (2,1).
        /// </summary>
        public static Vector2[] MakeArray(Vector2 position, int oneDCount, Vector2 posIncremental, int twoDCount, Vector2 two2DIncremental)
        {
            List<Vector2> array = new List<Vector2>();

            Vector2 startPosition = position;
            for (int i = 1; i < oneDCount + 1; i++)
            {
                Vector2 incremental1D = startPosition + posIncremental * i;
                // Contains scans the whole list, so the cost grows with the square of the point
                // count.
                if (!array.Contains(incremental1D))
                {
                    array.Add(incremental1D);
                }
                for (int y = 0; y < twoDCount; y++)
                {
                    Vector2 incremental2D = incremental1D + two2DIncremental * y;
                    if (!array.Contains(incremental2D))
                    {
                        array.Add(incremental2D);
                    }
                }
            }
            return array.ToArray();
        }
        /// <summary>
        /// Same walk with a third loop that, like the first, starts one step out, so each
        /// row-and-column point is followed by threeDCount points offset from it.
        /// </summary>
        public static Vector3[] MakeArray(Vector3 position, int oneDCount, Vector3 posIncremental, int twoDCount, Vector3 two2DIncremental, int threeDCount, Vector3 three3DIncremental)
        {
            List<Vector3> array = new List<Vector3>();

            Vector3 startPosition = position;
            for (int i = 1; i < oneDCount + 1; i++)
            {
                Vector3 incremental1D = startPosition + posIncremental * i;
                if (!array.Contains(incremental1D))
                {
                    array.Add(incremental1D);
                }
                for (int y = 0; y < twoDCount; y++)
                {
                    Vector3 incremental2D = incremental1D + two2DIncremental * y;
                    if (!array.Contains(incremental2D))
                    {
                        array.Add(incremental2D);
                    }
                    for (int z = 1; z < threeDCount + 1; z++)
                    {
                        Vector3 incremental3D = incremental2D + three3DIncremental * z;
                        if (!array.Contains(incremental3D))
                        {
                            array.Add(incremental3D);
                        }
                    }
                }
            }
            return array.ToArray();
        }
    }
}
