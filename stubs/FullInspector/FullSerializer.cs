// Stand-in for FullSerializer (fsSerializer, fsData, fsResult, fsJsonParser, fsJsonPrinter): values
// are turned into a JSON tree and back, and Newtonsoft.Json parses and prints the text. A value in
// a slot whose declared type differs from its own (a boxed int in a Queue<object>) is written with
// its type, {"$type":"System.Int32","$content":5}, so the loaders' exact casts work on it again.
// Handled: primitives, strings, enums, UnityEngine structs (Vector3, Quaternion, Color...), arrays,
// List, Queue, HashSet and Dictionary of those, and nulls; anything else fails the result.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    /// <summary>A JSON value.</summary>
    public sealed class fsData
    {
        internal readonly JToken m_Token;

        internal fsData(JToken token)
        {
            m_Token = token ?? JValue.CreateNull();
        }

        public override string ToString()
        {
            return m_Token.ToString(Formatting.None);
        }
    }

    /// <summary>Whether a serializer call worked, and why not.</summary>
    public struct fsResult
    {
        /// <summary>
        /// Only the message is kept: this stub gives callers no Succeeded, Failed or
        /// FormattedMessages, which FullSerializer's fsResult has, so a failure's reason can't be
        /// read back.
        /// </summary>
        readonly string m_Error;

        public static readonly fsResult Success = new fsResult();

        fsResult(string error)
        {
            m_Error = error;
        }

        public static fsResult Fail(string message)
        {
            return new fsResult(message ?? "failed");
        }
    }

    public static class fsJsonParser
    {
        /// <summary>Parses JSON text; throws on malformed text. Strings stay strings (no date guessing).</summary>
        public static fsData Parse(string input)
        {
            using (var reader = new JsonTextReader(new StringReader(input)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                var token = JToken.ReadFrom(reader);
                if (reader.Read())
                    throw new JsonReaderException("Unexpected content after the JSON value at " + reader.Path);
                return new fsData(token);
            }
        }
    }

    public static class fsJsonPrinter
    {
        public static void CompressedJson(fsData data, TextWriter outputStream)
        {
            outputStream.Write(CompressedJson(data));
        }

        public static string CompressedJson(fsData data)
        {
            if (data == null)
                throw new ArgumentNullException("data", "No data to print: the serialization failed.");
            return data.m_Token.ToString(Formatting.None);
        }
    }

    /// <summary>Turns values into fsData and back, keeping the exact type of every boxed value.</summary>
    public class fsSerializer
    {
        const string k_Type = "$type";
        const string k_Content = "$content";

        static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

        public fsResult TrySerialize<T>(T value, out fsData data)
        {
            try
            {
                data = new fsData(Write(value, typeof(T)));
                return fsResult.Success;
            }
            catch (Exception e)
            {
                data = null;
                return fsResult.Fail(e.Message);
            }
        }

        /// <summary>Reads data as T into value; on failure value is left as it was.</summary>
        public fsResult TryDeserialize<T>(fsData data, ref T value)
        {
            try
            {
                value = (T)Read(data.m_Token, typeof(T));
                return fsResult.Success;
            }
            catch (Exception e)
            {
                return fsResult.Fail(e.Message);
            }
        }

        // ---- writing ----

        static JToken Write(object value, Type declared)
        {
            if (value == null)
                return JValue.CreateNull();
            var type = value.GetType();
            var content = WritePlain(value, type);
            if (type == declared || Nullable.GetUnderlyingType(declared) == type)
                return content;
            return new JObject { { k_Type, TypeName(type) }, { k_Content, content } };
        }

        static JToken WritePlain(object value, Type type)
        {
            CheckAllowed(type);
            if (type.IsEnum)
                return new JValue(value.ToString());
            if (type.IsPrimitive || value is string || value is decimal)
                return new JValue(value);
            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                return new JArray(((Array)value).Cast<object>().Select(e => Write(e, elementType)));
            }
            var dict = value as IDictionary;
            if (dict != null)
            {
                var args = type.GetGenericArguments();
                var result = new JObject();
                foreach (DictionaryEntry e in dict)
                    result[KeyString(e.Key)] = Write(e.Value, args[1]);
                return result;
            }
            if (type.IsGenericType)
            {
                var elementType = type.GetGenericArguments()[0];
                return new JArray(((IEnumerable)value).Cast<object>().Select(e => Write(e, elementType)));
            }
            var fields = new JObject();
            foreach (var f in Fields(type))
                fields[f.Name] = Write(f.GetValue(value), f.FieldType);
            return fields;
        }

        static string KeyString(object key)
        {
            return key is IConvertible && !key.GetType().IsEnum
                ? ((IConvertible)key).ToString(CultureInfo.InvariantCulture)
                : key.ToString();
        }

        // ---- reading ----

        static object Read(JToken token, Type declared)
        {
            if (token.Type == JTokenType.Null)
            {
                if (declared.IsValueType && Nullable.GetUnderlyingType(declared) == null)
                    throw new FormatException("null for " + declared);
                return null;
            }
            declared = Nullable.GetUnderlyingType(declared) ?? declared;
            var wrapper = token as JObject;
            if (wrapper != null && wrapper.Count == 2 && wrapper[k_Type] != null && wrapper[k_Type].Type == JTokenType.String && wrapper[k_Content] != null)
            {
                var actual = ResolveType((string)wrapper[k_Type]);
                if (!declared.IsAssignableFrom(actual))
                    throw new InvalidCastException(actual + " is not a " + declared);
                return ReadPlain(wrapper[k_Content], actual);
            }
            if (declared == typeof(object))
            {
                // Written by hand, without a type: take the JSON value as it comes.
                var plain = token as JValue;
                if (plain == null)
                    throw new FormatException("untyped value at " + token.Path);
                return plain.Value;
            }
            return ReadPlain(token, declared);
        }

        static object ReadPlain(JToken token, Type type)
        {
            CheckAllowed(type);
            if (token.Type == JTokenType.Null)
                return Read(token, type);
            if (type == typeof(string))
                return Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
            if (type.IsEnum)
            {
                var raw = ((JValue)token).Value;
                return raw is string ? Enum.Parse(type, (string)raw) : Enum.ToObject(type, Convert.ToInt64(raw));
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                var raw = ((JValue)token).Value;
                if (raw is string && (type == typeof(float) || type == typeof(double)))
                    raw = double.Parse((string)raw, CultureInfo.InvariantCulture);
                return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                var items = (JArray)token;
                var elementType = type.GetElementType();
                var array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(Read(items[i], elementType), i);
                return array;
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                var args = type.GetGenericArguments();
                var dict = (IDictionary)Activator.CreateInstance(type);
                foreach (var p in (JObject)token)
                    dict[ReadKey(p.Key, args[0])] = Read(p.Value, args[1]);
                return dict;
            }
            if (type.IsGenericType)
            {
                var elementType = type.GetGenericArguments()[0];
                var collection = Activator.CreateInstance(type);
                var add = type.GetMethod("Add", new[] { elementType }) ?? type.GetMethod("Enqueue", new[] { elementType });
                foreach (var item in (JArray)token)
                    add.Invoke(collection, new[] { Read(item, elementType) });
                return collection;
            }
            var fields = (JObject)token;
            var result = Activator.CreateInstance(type);
            foreach (var f in Fields(type))
            {
                var field = fields[f.Name];
                if (field != null)
                    f.SetValue(result, Read(field, f.FieldType));
            }
            return result;
        }

        static object ReadKey(string key, Type type)
        {
            if (type == typeof(string))
                return key;
            if (type.IsEnum)
                return Enum.Parse(type, key);
            return Convert.ChangeType(key, type, CultureInfo.InvariantCulture);
        }

        // ---- types ----

        /// <summary>The engine's structs keep their state in fields, public or not.</summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            // Every instance field is taken, private ones too, unless it is marked
            // [NonSerialized], and properties are never written; FullSerializer's default rules
            // skip private fields that carry no serialize attribute and do write public
            // auto-properties.
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsNotSerialized);
        }

        static bool IsKey(Type type)
        {
            return type == typeof(string) || type.IsEnum || type.IsPrimitive;
        }

        /// <summary>The only types written or read: nothing else can be named by a file.</summary>
        static bool IsAllowed(Type type)
        {
            if (type == typeof(object) || IsKey(type) || type == typeof(decimal))
                return true;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsAllowed(type.GetElementType());
            if (type.IsGenericType)
            {
                var def = type.GetGenericTypeDefinition();
                var args = type.GetGenericArguments();
                if (def == typeof(Dictionary<,>))
                    return IsKey(args[0]) && IsAllowed(args[1]);
                if (def == typeof(List<>) || def == typeof(Queue<>) || def == typeof(HashSet<>) || def == typeof(Nullable<>))
                    return IsAllowed(args[0]);
                return false;
            }
            return type.IsValueType && type.Namespace == "UnityEngine";
        }

        static void CheckAllowed(Type type)
        {
            // Any other type, such as a plain class, fails here; FullSerializer would serialize it
            // by reflecting over its members. TrySerialize and TryDeserialize turn this exception
            // into a failed fsResult.
            if (!IsAllowed(type))
                throw new NotSupportedException("fsSerializer does not handle " + type);
        }

        /// <summary>A type's name: Full.Name, Element[] or Generic`1&lt;Arg,...&gt;.</summary>
        static string TypeName(Type type)
        {
            if (type.IsArray)
                return TypeName(type.GetElementType()) + "[]";
            // Generic types are named Generic`1<Arg,...> in this stub, while FullSerializer writes
            // the runtime FullName with bracketed, assembly-qualified arguments, so a generic
            // $type written by one can't be read by the other.
            if (type.IsGenericType)
                return type.GetGenericTypeDefinition().FullName + "<" + string.Join(",", type.GetGenericArguments().Select(TypeName)) + ">";
            return type.FullName;
        }

        static Type ResolveType(string name)
        {
            Type type;
            if (s_TypeCache.TryGetValue(name, out type))
                return type;
            if (name.EndsWith("[]"))
                type = ResolveType(name.Substring(0, name.Length - 2)).MakeArrayType();
            else if (name.EndsWith(">"))
            {
                int open = name.IndexOf('<');
                var args = SplitArguments(name.Substring(open + 1, name.Length - open - 2)).Select(ResolveType).ToArray();
                type = FindType(name.Substring(0, open)).MakeGenericType(args);
            }
            else
                type = FindType(name);
            CheckAllowed(type);
            s_TypeCache[name] = type;
            return type;
        }

        static Type FindType(string fullName)
        {
            var type = Type.GetType(fullName);
            if (type != null)
                return type;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName);
                if (type != null)
                    return type;
            }
            throw new TypeLoadException("Unknown type " + fullName);
        }

        static IEnumerable<string> SplitArguments(string list)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] == '<')
                    depth++;
                else if (list[i] == '>')
                    depth--;
                else if (list[i] == ',' && depth == 0)
                {
                    yield return list.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return list.Substring(start);
        }
    }
}
