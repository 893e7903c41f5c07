// Stand-in for the Prime31 plugin: PocoJsonSerializerStrategy, which turns decoded JSON values into typed objects. Written for this project from how the game's scripts call it.
//
// The game subclasses this (RemoteConfig/Churn/CrossPromo EnumSupportedStrategy), overriding
// deserializeObject to read enums from strings and serializeEnum to write them as names. Every nested
// value (object members, list items, dictionary keys and values) is converted by calling the virtual
// deserializeObject again, so such an override sees every value.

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
        /// Supports what the game's JSON classes hold: string, bool and the primitive numbers, enums (from
        /// numbers or names), List&lt;T&gt; and other concrete collections, Dictionary&lt;K, V&gt; and other
        /// concrete dictionaries, and classes/structs by public instance fields and public settable
        /// properties (JSON key matched to the member name exactly first, then case-insensitively; members
        /// absent from the JSON keep their initial values; JSON keys with no member are ignored).
        /// Throws InvalidCastException/FormatException/OverflowException when the value can't be converted.
        /// </summary>
        public virtual object deserializeObject(object value, Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            if (value == null)
            {
                if (type.IsValueType)
                    return Activator.CreateInstance(type);
                return null;
            }

            if (type.IsEnum)
                return ToEnum(value, type);

            if (type == typeof(string))
                return ToStringValue(value);

            if (type.IsPrimitive)
                return ToPrimitive(value, type);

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

            // Convert rounds a fractional double to the nearest integer (ties to even) and throws
            // OverflowException when it does not fit; numeric strings are parsed with the invariant culture.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // ---- collections ---------------------------------------------------------------------------

        private static bool TryGetCollectionItemType(Type type, out Type itemType)
        {
            itemType = null;
            foreach (Type iface in type.GetInterfaces())
            {
                if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(ICollection<>))
                {
                    itemType = iface.GetGenericArguments()[0];
                    return true;
                }
            }
            return false;
        }

        private object ToCollection(IList jsonArray, Type type, Type itemType)
        {
            object collection = Activator.CreateInstance(type, true);
            MethodInfo add = typeof(ICollection<>).MakeGenericType(itemType).GetMethod("Add");

            var args = new object[1];
            foreach (object item in jsonArray)
            {
                args[0] = deserializeObject(item, itemType);
                add.Invoke(collection, args);
            }
            return collection;
        }

        // ---- dictionaries --------------------------------------------------------------------------

        private static bool TryGetDictionaryTypes(Type type, out Type keyType, out Type valueType)
        {
            keyType = null;
            valueType = null;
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
            return false;
        }

        private object ToDictionary(IDictionary<string, object> jsonObject, Type type, Type keyType, Type valueType)
        {
            object dictionary = Activator.CreateInstance(type, true);
            PropertyInfo indexer = typeof(IDictionary<,>).MakeGenericType(keyType, valueType).GetProperty("Item");

            var index = new object[1];
            foreach (KeyValuePair<string, object> pair in jsonObject)
            {
                index[0] = deserializeObject(pair.Key, keyType);
                indexer.SetValue(dictionary, deserializeObject(pair.Value, valueType), index);
            }
            return dictionary;
        }

        // ---- plain classes and structs -------------------------------------------------------------

        private object ToPoco(IDictionary<string, object> jsonObject, Type type)
        {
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
                    map.Exact.TryAdd(field.Name, field);
                    map.IgnoreCase.TryAdd(field.Name, field);
                }
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length != 0)
                        continue;
                    MethodInfo setter = property.GetSetMethod(false);
                    if (setter == null)
                        continue;
                    map.Exact.TryAdd(property.Name, property);
                    map.IgnoreCase.TryAdd(property.Name, property);
                }

                _memberMaps[type] = map;
                return map;
            }
        }
    }
}
