using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Framework
{
	/// Something that writes itself into a save document and reads itself back.
	public interface ISaveable
	{
		SaveValue Save(SaveDocument document);
		void Load(SaveValue saveValue, SaveDocument document);
	}

	/// A value in a save document.
	public abstract class SaveValue
	{
	}

	/// Named values (bools, numbers, strings and nested save objects), keyed by enum member or name.
	/// Whole numbers read back as int and fractions as float, whatever the file held.
	public class SaveObject : SaveValue, IEnumerable<KeyValuePair<string, object>>
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public object this[Enum key]
		{
			get { return this[key.ToString()]; }
			set { this[key.ToString()] = value; }
		}

		public object this[string key]
		{
			get
			{
				object v;
				return _values.TryGetValue(key, out v) ? v : null;
			}
			set { _values[key] = value; }
		}

		public bool Has(Enum key) { return _values.ContainsKey(key.ToString()); }

		public bool Has(string key) { return _values.ContainsKey(key); }

		public object Get(Enum key, object defaultValue) { return Has(key) ? this[key] : defaultValue; }

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return _values.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		internal JObject ToJson()
		{
			var json = new JObject();
			foreach (var pair in _values)
				json[pair.Key] = pair.Value is SaveObject o ? o.ToJson() : pair.Value is IList list ? new JArray(ToTokens(list)) : JToken.FromObject(pair.Value ?? JValue.CreateNull());
			return json;
		}

		static IEnumerable<JToken> ToTokens(IList list)
		{
			foreach (object item in list) yield return item is SaveObject o ? o.ToJson() : JToken.FromObject(item);
		}

		internal static SaveObject FromJson(JObject json)
		{
			var save = new SaveObject();
			foreach (var pair in json) save._values[pair.Key] = FromToken(pair.Value);
			return save;
		}

		static object FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object: return FromJson((JObject)token);
				case JTokenType.Array:
					var list = new List<object>();
					foreach (JToken item in token) list.Add(FromToken(item));
					return list;
				case JTokenType.Integer:
					long l = (long)token;
					return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
				case JTokenType.Float: return (float)token;
				case JTokenType.Boolean: return (bool)token;
				case JTokenType.Null: return null;
				default: return (string)token;
			}
		}
	}

	/// A whole save: its root object, written to and read from a JSON file.
	public class SaveDocument
	{
		public SaveObject Root { get; private set; }

		public SaveDocument() : this(new SaveObject()) { }

		SaveDocument(SaveObject root) { Root = root; }

		public void Write(string path)
		{
			string temp = path + ".tmp";
			File.WriteAllText(temp, Root.ToJson().ToString(Formatting.Indented));
			File.Move(temp, path, true);
		}

		/// The document in that file, or null when there is none or it can't be read.
		public static SaveDocument Read(string path)
		{
			if (!File.Exists(path)) return null;
			try
			{
				return new SaveDocument(SaveObject.FromJson(JObject.Parse(File.ReadAllText(path))));
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
