// Stand-in for the Prime31 plugin: PocoJsonSerializerStrategy, which turns decoded JSON values into typed objects. Written for this project from how the game's scripts call it.
//
// The game subclasses this (RemoteConfig/Churn/CrossPromo EnumSupportedStrategy), overriding
// deserializeObject to read enums from strings and serializeEnum to write them as names. Every nested
// value (object members, list/array items, dictionary keys and values, the inside of a Nullable<T>) is
// converted by calling the virtual deserializeObject again, so such an override sees every value.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Prime31
{
    public class PocoJsonSerializerStrategy
    {
        /// <summary>Shared default strategy (what SimpleJson.currentJsonSerializerStrategy starts as).</summary>
        public static readonly PocoJsonSerializerStrategy Instance = new PocoJsonSerializerStrategy();

        private static readonly Dictionary<Type, MemberMap> _memberMaps = new Dictionary<Type, MemberMap>();
        private static readonly object _memberMapsLock = new object();

        /// <summary>
        /// How an enum is written to JSON: by default its underlying integer value. Nothing in this
        /// stand-in writes JSON, so this is only here for subclasses to override.
        /// </summary>
        protected virtual object serializeEnum(Enum p)
        {
            if (p == null)
                return null;
            return Convert.ChangeType(p, Enum.GetUnderlyingType(p.GetType()), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a decoded JSON value (IDictionary&lt;string, object&gt;, IList, string, long, double, bool
        /// or null) into an instance of <paramref name="type"/>.
        /// Supports: object (value returned as is), string, bool, char, every numeric type, enums (from
        /// numbers or names), Nullable&lt;T&gt;, DateTime/DateTimeOffset/TimeSpan/Guid/Uri from strings,
        /// arrays, List&lt;T&gt; and other collections, Dictionary&lt;K, V&gt; and other dictionaries, and
        /// classes/structs by public instance fields and public settable properties (JSON key matched to
        /// the member name exactly first, then case-insensitively; members absent from the JSON keep
        /// their initial values; JSON keys with no member are ignored).
        /// Throws InvalidCastException/FormatException/OverflowException when the value can't be converted.
        /// </summary>
        public virtual object deserializeObject(object value, Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            if (value == null)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                    return Activator.CreateInstance(type);
                return null;
            }

            if (type == typeof(object))
                return value;

            Type nullableOf = Nullable.GetUnderlyingType(type);
            if (nullableOf != null)
                return deserializeObject(value, nullableOf);

            if (type.IsEnum)
                return ToEnum(value, type);

            if (type == typeof(string))
                return ToStringValue(value);

            if (type.IsPrimitive || type == typeof(decimal))
                return ToPrimitive(value, type);

            var str = value as string;
            if (str != null)
            {
                object parsed;
                if (TryParseStringType(str, type, out parsed))
                    return parsed;
            }

            if (type.IsArray)
                return ToArray(value, type);

            var jsonObject = value as IDictionary<string, object>;

            Type keyType, valueType;
            if (TryGetDictionaryTypes(type, out keyType, out valueType))
            {
                if (jsonObject == null)
                {
                    if (type.IsInstanceOfType(value))
                        return value;
                    throw CannotConvert(value, type);
                }
                return ToDictionary(jsonObject, type, keyType, valueType);
            }

            Type itemType;
            if (TryGetCollectionItemType(type, out itemType))
            {
                var jsonArray = value as IList;
                if (jsonArray == null)
                {
                    if (type.IsInstanceOfType(value))
                        return value;
                    throw CannotConvert(value, type);
                }
                return ToCollection(jsonArray, type, itemType);
            }

            if (jsonObject != null && !type.IsInstanceOfType(value))
                return ToPoco(jsonObject, type);

            if (type.IsInstanceOfType(value))
                return value;

            throw CannotConvert(value, type);
        }

        // ---- scalars -------------------------------------------------------------------------------

        private static Exception CannotConvert(object value, Type type)
        {
            return new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                "Cannot convert JSON value of type {0} to {1}.", value.GetType().FullName, type.FullName));
        }

        private static bool IsJsonContainer(object value)
        {
            return value is IDictionary<string, object> || (value is IList && !(value is string));
        }

        private static object ToEnum(object value, Type enumType)
        {
            var str = value as string;
            if (str != null)
            {
                // A name (or comma-separated names for [Flags]), or a number written as a string.
                return Enum.Parse(enumType, str, true);
            }
            if (IsJsonContainer(value) || value is bool)
                throw CannotConvert(value, enumType);

            Type underlying = Enum.GetUnderlyingType(enumType);
            object number = Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            return Enum.ToObject(enumType, number);
        }

        private static object ToStringValue(object value)
        {
            var str = value as string;
            if (str != null)
                return str;
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            if (IsJsonContainer(value))
                throw CannotConvert(value, typeof(string));
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object ToPrimitive(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
                return value;
            if (IsJsonContainer(value))
                throw CannotConvert(value, type);

            if (type == typeof(bool))
            {
                var str = value as string;
                if (str != null)
                    return bool.Parse(str.Trim());
                return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(IntPtr) || type == typeof(UIntPtr))
                throw CannotConvert(value, type);

            // Convert rounds a fractional double to the nearest integer (ties to even) and throws
            // OverflowException when it does not fit; numeric strings are parsed with the invariant culture.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static bool TryParseStringType(string str, Type type, out object parsed)
        {
            if (type == typeof(DateTime))
            {
                parsed = DateTime.Parse(str, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return true;
            }
            if (type == typeof(DateTimeOffset))
            {
                parsed = DateTimeOffset.Parse(str, CultureInfo.InvariantCulture);
                return true;
            }
            if (type == typeof(TimeSpan))
            {
                parsed = TimeSpan.Parse(str, CultureInfo.InvariantCulture);
                return true;
            }
            if (type == typeof(Guid))
            {
                parsed = new Guid(str);
                return true;
            }
            if (type == typeof(Uri))
            {
                parsed = new Uri(str, UriKind.RelativeOrAbsolute);
                return true;
            }
            parsed = null;
            return false;
        }

        // ---- arrays and collections ----------------------------------------------------------------

        private object ToArray(object value, Type arrayType)
        {
            if (arrayType.GetArrayRank() != 1)
                throw new NotSupportedException("Multi-dimensional arrays are not supported: " + arrayType.FullName);

            var jsonArray = value as IList;
            if (jsonArray == null)
                throw CannotConvert(value, arrayType);

            Type elementType = arrayType.GetElementType();
            Array result = Array.CreateInstance(elementType, jsonArray.Count);
            for (int i = 0; i < jsonArray.Count; i++)
                result.SetValue(deserializeObject(jsonArray[i], elementType), i);
            return result;
        }

        private static bool TryGetCollectionItemType(Type type, out Type itemType)
        {
            itemType = null;
            if (type == typeof(string))
                return false;

            if (type.IsInterface && type.IsGenericType)
            {
                Type def = type.GetGenericTypeDefinition();
                if (def == typeof(IEnumerable<>) || def == typeof(ICollection<>) || def == typeof(IList<>) ||
                    def == typeof(IReadOnlyCollection<>) || def == typeof(IReadOnlyList<>) || def == typeof(ISet<>))
                {
                    itemType = type.GetGenericArguments()[0];
                    return true;
                }
            }

            if (!type.IsInterface && !type.IsAbstract)
            {
                foreach (Type iface in type.GetInterfaces())
                {
                    if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(ICollection<>))
                    {
                        itemType = iface.GetGenericArguments()[0];
                        return true;
                    }
                }
                if (typeof(IList).IsAssignableFrom(type))
                {
                    itemType = typeof(object);
                    return true;
                }
            }

            if (type == typeof(IList) || type == typeof(ICollection) || type == typeof(IEnumerable))
            {
                itemType = typeof(object);
                return true;
            }
            return false;
        }

        private object ToCollection(IList jsonArray, Type type, Type itemType)
        {
            object collection;
            if (type.IsInterface)
            {
                bool isSet = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ISet<>);
                Type concrete = isSet ? typeof(HashSet<>).MakeGenericType(itemType) : typeof(List<>).MakeGenericType(itemType);
                collection = Activator.CreateInstance(concrete);
            }
            else
            {
                collection = Activator.CreateInstance(type, true);
            }

            Type genericCollection = typeof(ICollection<>).MakeGenericType(itemType);
            MethodInfo add = genericCollection.IsInstanceOfType(collection) ? genericCollection.GetMethod("Add") : null;
            var nonGeneric = collection as IList;
            if (add == null && nonGeneric == null)
                throw CannotConvert(jsonArray, type);

            var args = new object[1];
            foreach (object item in jsonArray)
            {
                object converted = deserializeObject(item, itemType);
                if (add != null)
                {
                    args[0] = converted;
                    add.Invoke(collection, args);
                }
                else
                {
                    nonGeneric.Add(converted);
                }
            }
            return collection;
        }

        // ---- dictionaries --------------------------------------------------------------------------

        private static bool TryGetDictionaryTypes(Type type, out Type keyType, out Type valueType)
        {
            keyType = null;
            valueType = null;

            if (type.IsInterface && type.IsGenericType)
            {
                Type def = type.GetGenericTypeDefinition();
                if (def == typeof(IDictionary<,>) || def == typeof(IReadOnlyDictionary<,>))
                {
                    Type[] args = type.GetGenericArguments();
                    keyType = args[0];
                    valueType = args[1];
                    return true;
                }
            }

            if (!type.IsInterface && !type.IsAbstract)
            {
                foreach (Type iface in type.GetInterfaces())
                {
                    if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                    {
                        Type[] args = iface.GetGenericArguments();
                        keyType = args[0];
                        valueType = args[1];
                        return true;
                    }
                }
                if (typeof(IDictionary).IsAssignableFrom(type))
                {
                    keyType = typeof(object);
                    valueType = typeof(object);
                    return true;
                }
            }

            if (type == typeof(IDictionary))
            {
                keyType = typeof(object);
                valueType = typeof(object);
                return true;
            }
            return false;
        }

        private object ToDictionary(IDictionary<string, object> jsonObject, Type type, Type keyType, Type valueType)
        {
            object dictionary = type.IsInterface
                ? Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType))
                : Activator.CreateInstance(type, true);

            Type genericDictionary = typeof(IDictionary<,>).MakeGenericType(keyType, valueType);
            PropertyInfo indexer = genericDictionary.IsInstanceOfType(dictionary) ? genericDictionary.GetProperty("Item") : null;
            var nonGeneric = dictionary as IDictionary;
            if (indexer == null && nonGeneric == null)
                throw CannotConvert(jsonObject, type);

            var index = new object[1];
            foreach (KeyValuePair<string, object> pair in jsonObject)
            {
                object key = deserializeObject(pair.Key, keyType);
                object converted = deserializeObject(pair.Value, valueType);
                if (indexer != null)
                {
                    index[0] = key;
                    indexer.SetValue(dictionary, converted, index);
                }
                else
                {
                    nonGeneric[key] = converted;
                }
            }
            return dictionary;
        }

        // ---- plain classes and structs -------------------------------------------------------------

        private object ToPoco(IDictionary<string, object> jsonObject, Type type)
        {
            if (type.IsInterface || type.IsAbstract)
                throw new InvalidCastException("Cannot create an instance of " + type.FullName + " from a JSON object.");

            object instance = Activator.CreateInstance(type, true);
            MemberMap map = GetMemberMap(type);

            foreach (KeyValuePair<string, object> pair in jsonObject)
            {
                MemberInfo member;
                if (!map.Exact.TryGetValue(pair.Key, out member) && !map.IgnoreCase.TryGetValue(pair.Key, out member))
                    continue;

                var field = member as FieldInfo;
                if (field != null)
                {
                    field.SetValue(instance, deserializeObject(pair.Value, field.FieldType));
                }
                else
                {
                    var property = (PropertyInfo)member;
                    property.SetValue(instance, deserializeObject(pair.Value, property.PropertyType), null);
                }
            }
            return instance;
        }

        private sealed class MemberMap
        {
            public readonly Dictionary<string, MemberInfo> Exact = new Dictionary<string, MemberInfo>(StringComparer.Ordinal);
            public readonly Dictionary<string, MemberInfo> IgnoreCase = new Dictionary<string, MemberInfo>(StringComparer.OrdinalIgnoreCase);
        }

        private static MemberMap GetMemberMap(Type type)
        {
            lock (_memberMapsLock)
            {
                MemberMap map;
                if (_memberMaps.TryGetValue(type, out map))
                    return map;

                map = new MemberMap();
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (field.IsInitOnly || field.IsLiteral)
                        continue;
                    AddMember(map, field.Name, field);
                }
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length != 0)
                        continue;
                    MethodInfo setter = property.GetSetMethod(false);
                    if (setter == null)
                        continue;
                    AddMember(map, property.Name, property);
                }

                _memberMaps[type] = map;
                return map;
            }
        }

        // When a derived class hides a base member with the same name, the most derived one wins.
        private static void AddMember(MemberMap map, string name, MemberInfo member)
        {
            MemberInfo existing;
            if (!map.Exact.TryGetValue(name, out existing) || IsMoreDerived(member, existing))
                map.Exact[name] = member;
            if (!map.IgnoreCase.TryGetValue(name, out existing) || IsMoreDerived(member, existing))
                map.IgnoreCase[name] = member;
        }

        private static bool IsMoreDerived(MemberInfo candidate, MemberInfo existing)
        {
            return candidate.DeclaringType != existing.DeclaringType &&
                   candidate.DeclaringType.IsSubclassOf(existing.DeclaringType);
        }
    }
}
