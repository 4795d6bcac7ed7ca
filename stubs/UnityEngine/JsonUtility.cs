// Plain stand-in for the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            using var d = JsonDocument.Parse(json);
            // Top-level arrays, lists and plain values are read here, which Unity's JsonUtility
            // rejects, as it needs an object.
            return (T)Read(d.RootElement, typeof(T));
        }

        public static string ToJson(object obj)
        {
            var s = new MemoryStream();
            using (var w = new Utf8JsonWriter(s)) Write(w, obj, obj.GetType());
            return Encoding.UTF8.GetString(s.ToArray());
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(e.GetDouble(), t);
            if (t.IsPrimitive) return Convert.ChangeType(e.GetInt64(), t);
            var et = Element(t);
            if (et != null)
            {
                var l = t.IsArray ? Array.CreateInstance(et, e.GetArrayLength()) : (IList)Activator.CreateInstance(t);
                int i = 0;
                foreach (var x in e.EnumerateArray())
                    if (t.IsArray) l[i++] = Read(x, et); else l.Add(Read(x, et));
                return l;
            }
            var o = Activator.CreateInstance(t);
            foreach (var p in e.EnumerateObject())
                if (t.GetField(p.Name) is { } f) f.SetValue(o, Read(p.Value, f.FieldType));
            return o;
        }

        static void Write(Utf8JsonWriter w, object v, Type t)
        {
            var et = Element(t);
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (et != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (var x in (IList)v) Write(w, x, et);
                w.WriteEndArray();
            }
            else
            {
                v ??= Activator.CreateInstance(t);
                w.WriteStartObject();
                // Only public instance fields are written, with no [Serializable] check, where
                // Unity also writes private [SerializeField] fields.
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(v), f.FieldType);
                }
                w.WriteEndObject();
            }
        }
    }
}
