// Stand-in for Unity's engine: reads a prefab shipped as a data file (Resources, asset bundles) into a GameObject.
//
// The format, one JSON object per GameObject (every key optional):
//   {
//     "name": "Root",                 the object's name (default: the name the caller gives)
//     "active": true, "tag": "Untagged", "layer": 0,
//     "placeholder": false,           true: a blank stand-in beyond what the file gives (see below)
//     "position": [0, 0, 0], "rotation": [0, 0, 0], "scale": [1, 1, 1],   local; rotation in Euler degrees
//     "components": [
//       { "type": "ClassName", "enabled": true, "fields": { "FieldName": value, ... } }
//     ],
//     "children": [ { ...the same form... } ]
//   }
// "type" is a script class's name (or full name). "fields" fill the component's serialized fields as
// Unity's serializer does: public fields and [SerializeField] ones, not [NonSerialized]; values are numbers,
// strings, enums by name or number, arrays, List<T> and nested [Serializable] classes (their public and
// [SerializeField] fields). A field that refers to another prefab names it by its Resources path,
// { "prefab": "Prefabs/Unit" }, and gets what Resources.Load gives for that path as the field's type (the
// prefab, or its component of that type). A field that refers to an object of the same file links it by its
// path from the file's root object ("" the root itself), { "link": "Anchor/Button" }, and gets that object or
// its component of the field's type ("component": "ClassName" names the script where the field's type is
// wider, as an EventDelegate's target); a missing part of the path under a placeholder is made as Find makes
// it. Links are set once the whole file is built, in arrays, lists and nested classes alike. Other references
// to objects are left out; unknown fields are ignored.
// A child given as { "prefab": "Prefabs/Main_Lobby/ShopUI" } is the prefab file at that Resources path, built
// in place (its links go from its own root), so that one view can be kept in several files.
// The result is an asset (outside the scene, no messages until instantiated). It holds exactly what the file
// describes, unless an object says "placeholder": true: then it and the children the file gives it carry the
// file's tags, components and fields and are, beyond them, blank placeholders as a prefab that ships no data
// is (GetComponent adds what they lack, Find makes the children they lack).
// An Animation component also lists its clips (with their events) and names its default one:
//   { "type": "Animation", "clip": "Idle", "clips": [ { "name": "Attack", "length": 1.0, "wrapMode": "Once",
//       "events": [ { "time": 0.4, "functionName": "AttackEvent" } ] }, ... ] }
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class PrefabJson
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new UnityFieldsResolver(), Converters = { new ReferenceConverter() } });

		// A component's fields waiting for the whole file: links may name objects built after it.
		sealed class PendingFields
		{
			public Component component;
			public JObject fields;
			public GameObject fileRoot;
		}

		// The root of the file whose fields are being read, for its links.
		[ThreadStatic] static GameObject s_FileRoot;

		// The prefab described by the JSON text; name is used when the text names none.
		public static GameObject Read(string json, string name)
		{
			List<PendingFields> pending = new List<PendingFields>();
			GameObject go = Build(JObject.Parse(json), name, null, pending, null);
			GameObject previous = s_FileRoot;
			try
			{
				foreach (PendingFields p in pending)
				{
					s_FileRoot = p.fileRoot;
					ReadFields(p.component, p.fields);
				}
			}
			finally
			{
				s_FileRoot = previous;
			}
			return go;
		}

		static GameObject Build(JObject node, string defaultName, Transform parent, List<PendingFields> pending, GameObject fileRoot)
		{
			if (node["prefab"] != null && (object)parent != null)
			{
				string file = Resources.DataFile((string)node["prefab"], ".json");
				if (file == null)
				{
					Debug.LogError("Prefab '" + parent.name + "': no prefab file " + (string)node["prefab"]);
					return null;
				}
				node = JObject.Parse(System.IO.File.ReadAllText(file));
				fileRoot = null;
			}
			bool placeholder = node["placeholder"] != null ? (bool)node["placeholder"] : (object)parent != null && parent.gameObject.m_Placeholder;
			GameObject go = new GameObject((string)node["name"] ?? defaultName, true, placeholder);
			if (node["tag"] != null)
				go.tag = (string)node["tag"];
			if (node["layer"] != null)
				go.layer = (int)node["layer"];
			if (node["active"] != null)
				go.SetActiveRaw((bool)node["active"]);
			if (node["position"] != null)
				go.transform.localPosition = ReadVector((JArray)node["position"]);
			if (node["rotation"] != null)
				go.transform.localEulerAngles = ReadVector((JArray)node["rotation"]);
			if (node["scale"] != null)
				go.transform.localScale = ReadVector((JArray)node["scale"]);
			if ((object)parent != null)
			{
				go.transform.m_Parent = parent;
				parent.m_Children.Add(go.transform);
			}
			if ((object)fileRoot == null)
				fileRoot = go;
			JArray components = node["components"] as JArray;
			if (components != null)
				foreach (JObject c in components)
					AddComponent(go, c, pending, fileRoot);
			JArray children = node["children"] as JArray;
			if (children != null)
				foreach (JObject child in children)
					Build(child, "GameObject", go.transform, pending, fileRoot);
			return go;
		}

		static Vector3 ReadVector(JArray a)
		{
			return new Vector3((float)a[0], (float)a[1], (float)a[2]);
		}

		static void AddComponent(GameObject go, JObject node, List<PendingFields> pending, GameObject fileRoot)
		{
			string typeName = (string)node["type"];
			Type type = typeName == null ? null : GameObject.FindType(typeName);
			if ((object)type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogWarning("The referenced script (" + typeName + ") on '" + go.name + "' is missing!");
				return;
			}
			Component c = go.GetExisting(type) ?? PlayerLoop.CreateComponent(go, type);
			if (node["enabled"] != null && c is Behaviour)
				((Behaviour)c).m_EnabledRaw = (bool)node["enabled"];
			if (c is Animation)
				ReadClips((Animation)c, node);
			JObject fields = node["fields"] as JObject;
			if (fields != null)
				pending.Add(new PendingFields { component = c, fields = fields, fileRoot = fileRoot });
		}

		static void ReadFields(Component c, JObject fields)
		{
			Type type = c.GetType();
			foreach (JProperty p in fields.Properties())
			{
				FieldInfo f = SerializedField(type, p.Name);
				if ((object)f == null)
					continue;
				try
				{
					f.SetValue(c, p.Value.ToObject(f.FieldType, s_Serializer));
				}
				catch (Exception e)
				{
					Debug.LogError("Prefab '" + c.gameObject.name + "': " + type.Name + "." + p.Name + ": " + e.Message);
				}
			}
		}

		// A reference to an object: another prefab by its Resources path, or an object of the file by its path.
		sealed class ReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JObject reference = JToken.Load(reader) as JObject;
				if (reference == null)
					return null;
				if (reference["prefab"] != null)
					return Resources.Load((string)reference["prefab"], objectType);
				if (reference["link"] == null || (object)s_FileRoot == null)
					return null;
				Transform t = s_FileRoot.transform.FindPath((string)reference["link"], true);
				if ((object)t == null)
					return null;
				if (objectType == typeof(GameObject) || objectType == typeof(Object))
					return t.gameObject;
				Type component = reference["component"] != null ? GameObject.FindType((string)reference["component"]) : objectType;
				return (object)component == null || !objectType.IsAssignableFrom(component) ? null : t.gameObject.GetComponent(component);
			}

			public override bool CanWrite { get { return false; } }

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
		}

		// An Animation's clips, as the animation asset holds them, and its default clip.
		static void ReadClips(Animation animation, JObject node)
		{
			JArray clips = node["clips"] as JArray;
			if (clips != null)
				foreach (JObject c in clips)
				{
					AnimationClip clip = new AnimationClip();
					clip.name = (string)c["name"];
					clip.length = c["length"] != null ? (float)c["length"] : 0f;
					if (c["wrapMode"] != null)
						clip.wrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), (string)c["wrapMode"]);
					JArray events = c["events"] as JArray;
					if (events != null)
						foreach (JObject e in events)
							clip.AddEvent(new AnimationEvent { time = (float)e["time"], functionName = (string)e["functionName"] });
					animation.AddClip(clip, clip.name);
				}
			if (node["clip"] != null)
			{
				AnimationState state = animation[(string)node["clip"]];
				if (state != null)
					animation.clip = state.clip;
			}
		}

		static FieldInfo SerializedField(Type type, string name)
		{
			for (Type t = type; (object)t != null && t != typeof(Object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Fields);
				if ((object)f != null)
					return BlankFields.IsSerialized(f) ? f : null;
			}
			return null;
		}

		// Nested [Serializable] classes: their serialized fields only, as Unity reads them.
		sealed class UnityFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				for (Type t = objectType; (object)t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Fields))
						if (BlankFields.IsSerialized(f))
							members.Add(f);
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				return p;
			}
		}
	}
}
