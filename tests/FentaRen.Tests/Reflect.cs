using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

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

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);
        }

        public static void Click(object o, string handler)
        {
            Call(o, handler, o, EventArgs.Empty);
        }

        // Every control inside c, each before the controls it holds.
        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control k in c.Controls)
            {
                yield return k;
                foreach (Control g in All(k))
                    yield return g;
            }
        }
    }
}
