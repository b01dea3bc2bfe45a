// The debug client's host parts (a run started with --debug, the game's CodexFlags.IS_DEBUG_MENU_USE):
// SRDebugger's options panel as typed commands, and the inspector of the debug objects.
//   options                    lists SROptions' categories, each property with its value (and range), each action
//   options set NAME VALUE     sets a property (a number, kept within its NumberRange as the panel's slider does; on/off)
//   options run NAME           runs an action
//   inspect OBJECT             lists the fields the inspector shows on OBJECT's scripts, and its [Button]s
//   inspect OBJECT FIELD VALUE sets a field (a number, text, on/off or a reactive property's value)
//   inspect OBJECT FIELD       presses the inspector button a [Button] field draws: calls its method
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;

namespace Player
{
    public static class DebugPanel
    {
        public static void Install()
        {
            EngineCommands.Register("options", Options);
            EngineCommands.Register("inspect", Inspect);
        }

        // What the panel shows: public properties and parameterless actions, by category in the order written
        // (a property where its getter is).
        static MemberInfo[] Members() => typeof(SROptions)
            .GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(m => m is PropertyInfo p && p.CanRead
                || m is MethodInfo f && !f.IsSpecialName && f.ReturnType == typeof(void) && f.GetParameters().Length == 0)
            .OrderBy(m => m is PropertyInfo p ? p.GetMethod.MetadataToken : m.MetadataToken).ToArray();

        static string CategoryOf(MemberInfo m) => m.GetCustomAttribute<CategoryAttribute>()?.Category ?? "Default";

        static void Options(string rest)
        {
            var output = EngineCommands.Output;
            var words = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                foreach (var group in Members().GroupBy(CategoryOf))
                {
                    output.WriteLine("[" + group.Key.Trim() + "]");
                    foreach (var m in group) output.WriteLine("  " + Describe(m));
                }
                return;
            }
            var member = words.Length > 1 ? Members().FirstOrDefault(m => m.Name == words[1]) : null;
            if (words[0] == "run" && member is MethodInfo method)
            {
                Call(() => method.Invoke(SROptions.Current, null));
                output.WriteLine("ran " + method.Name);
            }
            else if (words[0] == "set" && words.Length == 3 && member is PropertyInfo property && property.CanWrite)
            {
                object value = Parse(words[2], property.PropertyType);
                var range = property.GetCustomAttribute<SROptions.NumberRangeAttribute>();
                if (range != null)
                    value = Convert.ChangeType(Math.Clamp(Convert.ToDouble(value), range.Min, range.Max), property.PropertyType, CultureInfo.InvariantCulture);
                Call(() => property.SetValue(SROptions.Current, value));
                output.WriteLine(Describe(property));
            }
            else throw new ArgumentException("usage: options | options set PROPERTY VALUE | options run ACTION");
        }

        static string Describe(MemberInfo m)
        {
            if (m is MethodInfo) return m.Name + "()";
            var p = (PropertyInfo)m;
            string value;
            try { value = Show(p.GetValue(SROptions.Current)); }
            catch (TargetInvocationException e) { value = "(unavailable: " + e.InnerException?.Message + ")"; }
            var range = p.GetCustomAttribute<SROptions.NumberRangeAttribute>();
            return p.Name + " = " + value + (range == null ? "" : string.Format(CultureInfo.InvariantCulture, " ({0}..{1})", range.Min, range.Max));
        }

        static void Inspect(string rest)
        {
            var output = EngineCommands.Output;
            var words = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var go = words.Length > 0 ? GameObject.Find(words[0]) : null;
            if (go == null) throw new ArgumentException(words.Length == 0 ? "usage: inspect OBJECT [FIELD [VALUE]]" : "no object '" + words[0] + "'");
            var fields = go.GetComponents<MonoBehaviour>().SelectMany(c => InspectorFields(c.GetType()).Select(f => (c, f))).ToList();
            if (words.Length == 1)
            {
                foreach (var (c, f) in fields)
                {
                    var button = f.GetCustomAttribute<Codex.ButtonAttribute>();
                    output.WriteLine("  " + c.GetType().Name + "." + f.Name + (button != null ? " [" + button.Label + "]" : " = " + Show(f.GetValue(c))));
                }
                return;
            }
            var (target, field) = fields.FirstOrDefault(x => x.f.Name == words[1]);
            if (field == null) throw new ArgumentException("no field '" + words[1] + "' on " + words[0]);
            var attribute = field.GetCustomAttribute<Codex.ButtonAttribute>();
            if (words.Length == 2 && attribute != null)
            {
                var method = target.GetType().GetMethod(attribute.MethodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                Call(() => method.Invoke(target, null));
                output.WriteLine("pressed " + attribute.Label);
                return;
            }
            if (words.Length != 3) throw new ArgumentException("usage: inspect OBJECT FIELD VALUE");
            if (field.GetValue(target) is IntReactiveProperty reactive) reactive.Value = (int)Parse(words[2], typeof(int));
            else field.SetValue(target, Parse(words[2], field.FieldType));
            output.WriteLine(field.Name + " = " + Show(field.GetValue(target)));
        }

        // The fields the inspector draws: public ones and [SerializeField] ones, not [NonSerialized].
        static FieldInfo[] InspectorFields(Type type) => type
            .GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(f => !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
            .Where(f => f.FieldType.IsPrimitive || f.FieldType == typeof(string) || f.FieldType == typeof(IntReactiveProperty))
            .ToArray();

        static object Parse(string text, Type type)
        {
            if (type == typeof(bool))
                return text == "on" || text == "true" ? true : text == "off" || text == "false" ? false : throw new ArgumentException("on or off");
            if (type == typeof(string)) return text;
            return Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
        }

        static string Show(object value) => value switch
        {
            bool b => b ? "on" : "off",
            IntReactiveProperty r => r.Value.ToString(CultureInfo.InvariantCulture),
            string t => t.Replace("\n", "\\n"),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value?.ToString() ?? "(none)",
        };

        // Runs a reflected call; a failure inside is reported as itself.
        static void Call(Action call)
        {
            try { call(); }
            catch (TargetInvocationException e) when (e.InnerException != null) { throw e.InnerException; }
        }
    }
}
