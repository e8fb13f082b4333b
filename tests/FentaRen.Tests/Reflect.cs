using System;
using System.Linq;
using System.Reflection;

namespace FentaRen.Tests
{
    /// <summary>
    /// Reaches the forms' private controls and handlers, as the tests drive them the way a user does.
    /// </summary>
    static class Reflect
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        public static void Click(object o, string handler)
        {
            o.GetType().GetMethods(Any).First(m => m.Name == handler && m.GetParameters().Length == 2).Invoke(o, new object[] { o, EventArgs.Empty });
        }
    }
}
