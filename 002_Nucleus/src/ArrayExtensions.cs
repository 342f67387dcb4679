using System;
using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// Helpers that flatten two-dimensional arrays row by row (first index outer, second inner) and
    /// fill them back in the same order.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Return the values in the list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="o"></param>
        /// <returns></returns>
        public static T[] GetArray<T>( this T[,] o )
        {
            // Size is rows times columns; a 3 by 4 array gives 12 entries, and an empty dimension
            // gives an empty array.
            T[] builder = new T[( o.GetUpperBound( 0 ) + 1 ) * ( o.GetUpperBound( 1 ) + 1 )];
            int count = 0;
            for ( int x = 0; x <= o.GetUpperBound( 0 ); x++ )
            {
                for ( int y = 0; y <= o.GetUpperBound( 1 ); y++ )
                {
                    builder[count++] = o[x, y];
                }
            }
            return builder;
        }


        /// <summary>
        /// Return the values in the list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="o"></param>
        /// <returns></returns>
        public static List<T> GetList<T>( this T[,] o )
        {
            List<T> list = new List<T>();
            T[] values = GetArray( o );
            list.AddRange( values );
            return list;
        }

        /// <summary>
        /// Return the values in the list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="o"></param>
        /// <returns></returns>
        public static List<string> GetStringList<T>( this T[,] o )
        {
            // This is only an initial capacity; for a 3 by 4 array it is 2 + 3 + 1 = 6, and the
            // list grows past it as needed.
            List<string> list = new List<string>( o.GetUpperBound( 0 ) + o.GetUpperBound( 1 ) + 1 );
            for ( int x = 0; x <= o.GetUpperBound( 0 ); x++ )
            {
                for ( int y = 0; y <= o.GetUpperBound( 1 ); y++ )
                {
                    // ToString is called on each element, so a null element in a reference-type
                    // array throws.
                    list.Add( o[x, y].ToString() );
                }
            }
            return list;
        }

        /// <summary>
        /// Set the values in the array
        /// </summary>
        /// <param name="list"></param>
        public static void SetStringList( this byte[,] o, List<string> list )
        {
            // A null or empty list leaves the array unchanged; a list shorter than the array
            // throws once its end is passed.
            if ( list != null && list.Count > 0 )
            {
                int count = 0;
                for ( int x = 0; x <= o.GetUpperBound( 0 ); x++ )
                {
                    for ( int y = 0; y <= o.GetUpperBound( 1 ); y++ )
                    {
                        // Each string must parse as a number from 0 to 255, or Convert.ToByte
                        // throws.
                        o[x, y] = Convert.ToByte( list[count] );
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Set the values in the array
        /// </summary>
        /// <param name="list"></param>
        public static void SetList<T>( this T[,] o, T[] list )
        {
            // A null or empty array leaves the target unchanged; a source shorter than the target
            // throws partway, leaving earlier cells already overwritten.
            if ( list != null && list.Length > 0 )
            {
                int count = 0;
                for ( int x = 0; x <= o.GetUpperBound( 0 ); x++ )
                {
                    for ( int y = 0; y <= o.GetUpperBound( 1 ); y++ )
                    {
                        o[x, y] = list[count];
                        count++;
                    }
                }
            }
        }
    }
}
