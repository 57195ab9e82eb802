// Replacement for SimpleJSON: JSON.Parse and the JSONNode tree the web protocols read, parsed and written by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}

	// The rule for what is not there: the callers read node["absent"].Value / .AsInt / .Count without
	// checking, and test presence with `node["x"] != null` (WebProtocol_*: "map_exp", "user_quest").
	// So a key that is absent, an index out of range and a JSON null all give an empty node, not a null
	// reference: its Value is "", AsInt/AsFloat/AsDouble 0, Count 0, AsObject null,
	// indexing it gives the empty node again, and it compares == null (and != any real node).
	public class JSONNode : IEnumerable
	{
		public static JSONNode Parse(string aJSON)
		{
			JToken token;
			using (var reader = new JsonTextReader(new System.IO.StringReader(aJSON)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Decimal;
				token = JToken.ReadFrom(reader);
			}
			return FromToken(token);
		}

		internal static JSONNode FromToken(JToken token)
		{
			if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
				return new JSONNode();
			if (token is JObject obj)
			{
				var node = new JSONClass();
				foreach (var prop in obj.Properties())
					node.dict[prop.Name] = FromToken(prop.Value);
				return node;
			}
			if (token is JArray arr)
			{
				var node = new JSONArray();
				foreach (var item in arr)
					node.list.Add(FromToken(item));
				return node;
			}
			return new JSONData((JValue)token);
		}

		internal virtual JToken ToToken()
		{
			return JValue.CreateNull();
		}

		internal virtual bool IsEmpty
		{
			get { return true; }
		}

		public virtual JSONNode this[string aKey]
		{
			get { return new JSONNode(); }
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return new JSONNode(); }
		}

		public virtual string Value
		{
			get { return ""; }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual IEnumerable<JSONNode> Childs
		{
			get { yield break; }
		}

		public IEnumerator GetEnumerator()
		{
			return Childs.GetEnumerator();
		}

		public virtual int AsInt
		{
			get
			{
				int i;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					return i;
				return (int)AsDouble;
			}
		}

		public virtual float AsFloat
		{
			get { return (float)AsDouble; }
		}

		public virtual double AsDouble
		{
			get
			{
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return d;
				return 0.0;
			}
		}

		public JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		public override string ToString()
		{
			return ToToken().ToString(Formatting.None);
		}

		public static implicit operator string(JSONNode d)
		{
			return ((object)d == null) ? null : d.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = (object)a == null || a.IsEmpty;
			bool bNull = b == null || (b is JSONNode bn && bn.IsEmpty);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class JSONClass : JSONNode
	{
		public Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

		internal override bool IsEmpty
		{
			get { return false; }
		}

		internal override JToken ToToken()
		{
			var obj = new JObject();
			foreach (var pair in dict)
				obj[pair.Key] = ((object)pair.Value == null) ? JValue.CreateNull() : pair.Value.ToToken();
			return obj;
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (aKey != null && dict.TryGetValue(aKey, out node) && (object)node != null)
					return node;
				return new JSONNode();
			}
		}

		// SimpleJSON lets an object be read by position too.
		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= dict.Count)
					return new JSONNode();
				int i = 0;
				foreach (var pair in dict)
				{
					if (i++ == aIndex)
						return pair.Value;
				}
				return new JSONNode();
			}
		}

		public override int Count
		{
			get { return dict.Count; }
		}

		public override IEnumerable<JSONNode> Childs
		{
			get { return dict.Values; }
		}
	}

	public class JSONArray : JSONNode
	{
		public List<JSONNode> list = new List<JSONNode>();

		internal override bool IsEmpty
		{
			get { return false; }
		}

		internal override JToken ToToken()
		{
			var arr = new JArray();
			foreach (var node in list)
				arr.Add(((object)node == null) ? JValue.CreateNull() : node.ToToken());
			return arr;
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= list.Count || (object)list[aIndex] == null)
					return new JSONNode();
				return list[aIndex];
			}
		}

		public override int Count
		{
			get { return list.Count; }
		}

		public override IEnumerable<JSONNode> Childs
		{
			get { return list; }
		}
	}

	public class JSONData : JSONNode
	{
		private JValue m_Data;

		internal JSONData(JValue aData)
		{
			m_Data = aData;
		}

		internal override bool IsEmpty
		{
			get { return false; }
		}

		internal override JToken ToToken()
		{
			return m_Data;
		}

		// Numbers and booleans read as their JSON text ("12", "0.5", "true"), strings as they are.
		public override string Value
		{
			get
			{
				switch (m_Data.Type)
				{
					case JTokenType.String:
						return (string)m_Data.Value;
					case JTokenType.Boolean:
						return (bool)m_Data.Value ? "true" : "false";
					case JTokenType.Float:
					case JTokenType.Integer:
						return Convert.ToString(m_Data.Value, CultureInfo.InvariantCulture);
					default:
						return m_Data.ToString(Formatting.None);
				}
			}
		}
	}
}
