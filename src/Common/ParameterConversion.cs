/*
 * Converts a stored object to the type a caller asks for: null gives default(T), an instance of T
 * is cast, otherwise a public conversion operator declared on the source or target type is
 * invoked, and failing that System.Convert.ChangeType is tried.
 */
using System;
using System.Reflection;

namespace Common {
    /// <summary>Reads a stored parameter as T: as is when it is a T, else through a conversion operator or System.Convert.</summary>
    internal static class ParameterConversion {
        public static T To<T>(object value) {
            if (value == null) {
                return default(T);
            }
            if (value is T) {
                return (T)value;
            }
            Type from = value.GetType();
            Type to = typeof(T);
            MethodInfo op = FindOperator(from, from, to) ?? FindOperator(to, from, to);
            if (op != null) {
                return (T)op.Invoke(null, new object[] { value });
            }
            // ChangeType needs IConvertible; a float 2.7 read as int rounds to 3, and a
            // non-numeric string read as int throws FormatException.
            return (T)System.Convert.ChangeType(value, to);
        }

        private static MethodInfo FindOperator(Type owner, Type from, Type to) {
            foreach (MethodInfo m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
                // Only an operator taking exactly the source type and returning exactly the target
                // type matches; base classes and interfaces are not considered.
                if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to
                    && m.GetParameters()[0].ParameterType == from) {
                    return m;
                }
            }
            return null;
        }
    }
}
