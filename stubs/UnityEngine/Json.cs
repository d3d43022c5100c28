// Plain stand-in for the Unity engine (not Unity's code): JsonUtility.ToJson over public fields and nested serializable types.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        static bool IsNested(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && (t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine"));

        /// <summary>
        /// Fields whose type is a subclass of UnityEngine.Object fail this test, because the stub's
        /// Object carries no Serializable attribute, so they are dropped. Unity instead writes such
        /// references by their instance ID.
        /// </summary>
        static bool IsWritable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || IsNested(t)
            || (t.IsArray && IsWritable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>) && IsWritable(t.GetGenericArguments()[0]));

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var (name, type, value) in Members(obj))
            {
                if (!first) sb.Append(',');
                first = false;
                if (pretty) sb.Append('\n').Append(' ', (depth + 1) * 4);
                WriteString(sb, name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, type, value, pretty, depth + 1);
            }
            if (pretty && !first) sb.Append('\n').Append(' ', depth * 4);
            sb.Append('}');
        }

        /// <summary>Public instance fields (Rect by its x, y, width and height).</summary>
        static System.Collections.Generic.IEnumerable<(string, Type, object)> Members(object obj)
        {
            if (obj is Rect r)
            {
                yield return ("x", typeof(float), r.x); yield return ("y", typeof(float), r.y);
                yield return ("width", typeof(float), r.width); yield return ("height", typeof(float), r.height);
                yield break;
            }
            // Only public fields are read here. Unity also writes private fields marked
            // SerializeField, and this stub leaves them out.
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsWritable(f.FieldType))
                    yield return (f.Name, f.FieldType, f.GetValue(obj));
        }

        static void WriteValue(StringBuilder sb, Type type, object value, bool pretty, int depth)
        {
            if (type == typeof(string)) { WriteString(sb, (string)value ?? ""); return; }
            if (type == typeof(bool)) { sb.Append((bool)value ? "true" : "false"); return; }
            if (type == typeof(float)) { sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type == typeof(double)) { sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type == typeof(char)) { sb.Append((int)(char)value); return; }
            if (type.IsEnum) { sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture)); return; }
            if (type.IsPrimitive) { sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
            if (type.IsArray || value is IList)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        if (pretty) sb.Append('\n').Append(' ', (depth + 1) * 4);
                        WriteValue(sb, element, item, pretty, depth + 1);
                    }
                if (pretty && !first) sb.Append('\n').Append(' ', depth * 4);
                sb.Append(']');
                return;
            }
            // A null nested class is written as a default one, since the format has no null objects.
            WriteObject(sb, value ?? Activator.CreateInstance(type, true), pretty, depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
