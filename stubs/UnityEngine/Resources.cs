// Stand-in for the Unity engine: Resources.Load/LoadAll. Data assets are JSON files under the game's
// Resources folder ("script" names the ScriptableObject type, the other keys set its serialized fields;
// a string in a field of an Object type is the Resources path of that asset); .txt files are TextAssets,
// .png files Texture2Ds; prefabs and other objects are registered by the host.
// Written for this project from how the game's scripts call it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// The host's prefabs and placeholders, served under a Resources path.
		public static void Register(string path, Object asset)
		{
			asset.name = asset.name ?? Path.GetFileName(path);
			_loaded[path] = asset;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			Object found;
			if (!_loaded.TryGetValue(path, out found) || found == null)
			{
				found = LoadFile(path);
				if (found == null) return null;
				_loaded[path] = found;
			}
			return type.IsInstanceOfType(found) ? found : (found as GameObject)?.GetComponent(type);
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

		public static Object[] LoadAll(string path, Type type)
		{
			string prefix = path.Trim('/');
			var paths = new SortedSet<string>(_loaded.Keys.Where(k => Under(k, prefix)), StringComparer.OrdinalIgnoreCase);
			string dir = Path.Combine(Folder, prefix);
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					string rel = Path.GetRelativePath(Folder, file).Replace('\\', '/');
					paths.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
				}
			return paths.Select(p => Load(p, type)).Where(o => o != null).ToArray();
		}

		static bool Under(string key, string prefix)
		{
			return prefix.Length == 0 || key.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase) || string.Equals(key, prefix, StringComparison.OrdinalIgnoreCase);
		}

		internal static void Clear() { _loaded.Clear(); }

		static Object LoadFile(string path)
		{
			string file = Path.Combine(Folder, path);
			// A .json file always becomes a ScriptableObject here and only .txt gives a TextAsset,
			// while Unity loads .json, .bytes, .csv and other text files as TextAssets.
			if (File.Exists(file + ".json")) return LoadAsset(file + ".json", Path.GetFileName(path));
			if (File.Exists(file + ".txt")) return new TextAsset(File.ReadAllText(file + ".txt")) { name = Path.GetFileName(path) };
			if (File.Exists(file + ".png"))
			{
				var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
				tex.LoadImage(File.ReadAllBytes(file + ".png"));
				return tex;
			}
			return null;
		}

		static Object LoadAsset(string file, string name)
		{
			JObject json = JObject.Parse(File.ReadAllText(file));
			string script = (string)json["script"];
			Type type = FindType(script);
			if (type == null) throw new InvalidOperationException("Resources: no script " + script + " for " + file);
			json.Remove("script");
			var asset = (ScriptableObject)Activator.CreateInstance(type, true);
			asset.name = name;
			_loaded[Path.GetRelativePath(Folder, file).Replace('\\', '/').Replace(".json", "")] = asset;
			JsonSerializer.Create(Settings).Populate(json.CreateReader(), asset);
			(asset as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			Engine.Send(asset, "Awake");
			Engine.Send(asset, "OnEnable");
			return asset;
		}

		public static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}

		/// Serialized fields as Unity sees them: public or [SerializeField] fields, whatever their class level.
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			Converters = { new ObjectReferenceConverter(), new Newtonsoft.Json.Converters.StringEnumConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !members.Any(m => m.Name == f.Name))
							members.Add(f);
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				// Writable is forced on, so readonly fields are filled from the JSON too, while
				// Unity's serializer skips readonly fields.
				p.Writable = true;
				p.Readable = true;
				return p;
			}
		}

		class ObjectReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				string path = (string)reader.Value;
				Object o = Load(path, objectType);
				if (o == null) Debug.LogWarning("Resources: nothing at " + path);
				return o;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteValue(value == null ? null : ((Object)value).name);
			}
		}
	}

	public class TextAsset : Object
	{
		readonly string _text;
		public TextAsset(string text) { _text = text; }
		public string text { get { return _text; } }
	}
}
