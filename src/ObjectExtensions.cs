/*
 * Copy starts a recursive walk with a map from each original object to its copy, keyed by
 * reference. CopyObject returns primitives, enums, strings and delegates unchanged. It clones
 * arrays, then swaps their non-primitive elements for copies. Other objects are built without
 * running constructors, and their fields are then filled level by level up the base-type chain.
 * Each copy is recorded before its contents are copied, so a cycle leads back to the partly filled
 * copy.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System
{
    /// <summary>
    /// Deep copy of an object graph: every field, private and inherited ones included, arrays of
    /// any rank, shared references and cycles kept as in the original.
    /// </summary>
    public static class ObjectExtensions
    {
        public static T Copy<T>(this T original)
        {
            return (T)CopyObject(original, new Dictionary<object, object>(new ReferenceComparer()));
        }

        private static object CopyObject(object original, Dictionary<object, object> copies)
        {
            if (original == null)
                return null;
            Type type = original.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Delegate).IsAssignableFrom(type))
                return original;
            object copy;
            if (copies.TryGetValue(original, out copy))
                return copy;

            Array array = original as Array;
            if (array != null)
            {
                Array arrayCopy = (Array)array.Clone();
                copies.Add(original, arrayCopy);
                Type element = type.GetElementType();
                // Clone already gives a full copy of an array whose elements are primitives, enums
                // or strings, so those elements need no recursion.
                if (!element.IsPrimitive && !element.IsEnum && element != typeof(string))
                {
                    int[] index = new int[array.Rank];
                    for (int i = 0; i < array.Length; i++)
                    {
                        int rest = i;
                        // Turns flat position i into one index per dimension, last dimension
                        // fastest: for lengths 2×3 and i=4, index becomes [1,1].
                        for (int d = array.Rank - 1; d >= 0; d--)
                        {
                            int len = array.GetLength(d);
                            index[d] = array.GetLowerBound(d) + rest % len;
                            rest /= len;
                        }
                        arrayCopy.SetValue(CopyObject(array.GetValue(index), copies), index);
                    }
                }
                return arrayCopy;
            }

            copy = FormatterServices.GetUninitializedObject(type);
            copies.Add(original, copy);
            for (Type t = type; t != null; t = t.BaseType)
            {
                // DeclaredOnly keeps each level to its own fields, so a private base field is read
                // once, through the type that declares it.
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, CopyObject(field.GetValue(original), copies));
            }
            return copy;
        }

        private class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            /// <summary>
            /// Hashes by identity, so objects that override Equals or GetHashCode still get
            /// separate copies.
            /// </summary>
            public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
