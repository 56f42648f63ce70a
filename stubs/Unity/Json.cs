// Stand-in for the Unity engine (JsonUtility), done by Newtonsoft.Json with Unity's rules: public fields and
// [SerializeField] fields, [NonSerialized] skipped, no properties or dictionaries, nested classes of
// [Serializable] types created empty when the JSON leaves them out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityRules : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Fields(objectType).Cast<MemberInfo>().ToList();

            /// <summary>As Unity does, a class without a parameterless constructor is made without calling one.</summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    contract.DefaultCreator = () => Create(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)) yield return f;
                }
            }
        }

        static object Create(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // Lists or arrays of lists, such as List<List<int>>, count as serializable here, but
            // Unity's serializer skips nested containers.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(t);
        }

        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // Newtonsoft also reads a top-level array or plain value here, but Unity's FromJson
            // throws unless the JSON is an object.
            T data = JsonConvert.DeserializeObject<T>(json, s_settings);
            FillNested(data);
            return data;
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var settings = new JsonSerializerSettings { ContractResolver = s_settings.ContractResolver, Formatting = prettyPrint ? Formatting.Indented : Formatting.None };
            return JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>A nested [Serializable] class that the JSON leaves out is there, empty, as Unity makes it.</summary>
        static void FillNested(object obj)
        {
            if (obj == null) return;
            if (obj is IEnumerable list && !(obj is string))
            {
                foreach (object item in list) FillNested(item);
                return;
            }
            Type type = obj.GetType();
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum) return;
            foreach (FieldInfo f in Fields(type))
            {
                object v = f.GetValue(obj);
                Type ft = f.FieldType;
                if (v == null && ft.IsClass && ft != typeof(string) && !ft.IsArray && !ft.IsGenericType)
                {
                    v = Create(ft);
                    f.SetValue(obj, v);
                }
                if (!(v is string) && v != null && !ft.IsPrimitive && !ft.IsEnum) FillNested(v);
            }
        }
    }
}
