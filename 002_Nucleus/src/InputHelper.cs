using System;
using System.Reflection;

namespace Nucleus
{
    /// <summary>
    /// Reflection helpers for the input manager.
    /// </summary>
    public static class InputHelper
    {
        /// <summary>
        /// All the values of the enum T.
        /// </summary>
        public static T[] GetValuesArray<T>()
        {
            return (T[])Enum.GetValues(typeof(T));
        }

        /// <summary>
        /// Writes a private instance field of a struct, in place.
        /// </summary>
        public static void SetPrivateMemberValueType<T, V>(ref T instance, string fieldName, V value) where T : struct
        {
            FieldInfo field = typeof(T).GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            object boxed = instance;
            field.SetValue(boxed, value);
            instance = (T)boxed;
        }
    }
}
