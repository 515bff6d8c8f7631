/*
 * Wraps Newtonsoft.Json with one shared settings object. Its resolver picks fields instead of
 * properties, and its converter handles enums as names. ToJson and both ToObject overloads pass
 * through these settings, so FieldResolver decides which members are used and what they are called
 * when writing as well as reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Reads and writes objects the way the engine serializes them: their public and [SerializeField] fields,
    /// without [NonSerialized] or [JsonIgnore] ones, under the name that [JsonName] gives.
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// StringEnumConverter writes enums as their names and reads those names back.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Converters = { new StringEnumConverter() }
        };

        public static string ToJson(object value, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(value, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static object ToObject(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                // Walks from the type up through its base types, stopping before object.
                // DeclaredOnly stops each level from listing inherited fields again, and this walk
                // reaches private fields of base classes that a single GetFields call on the
                // derived type would not return.
                for (var type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    // A field is kept when it is public or marked SerializeField, unless it is
                    // NonSerialized (IsNotSerialized) or carries this namespace's JsonIgnore.
                    fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                            && !f.IsNotSerialized && !f.IsDefined(typeof(JsonIgnoreAttribute), true)));
                }

                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var name = member.GetCustomAttribute<JsonNameAttribute>();
                // The name comes from JsonName when present, else from the field itself. Readable
                // and Writable are then forced true, overriding whatever the base resolver decided
                // for that field.
                property.PropertyName = name != null ? name.Name : member.Name;
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}
