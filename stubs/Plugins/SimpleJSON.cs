// Stand-in for the SimpleJSON plug-in (read-only), handing on to System.Text.Json: a missing key yields a
// node that compares equal to null, as SimpleJSON's lazy nodes do.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		// Text that is not JSON gives null.
		public static JSONNode Parse(string text)
		{
			try
			{
				using (var doc = JsonDocument.Parse(text ?? ""))
					return JSONNode.Wrap(doc.RootElement.Clone());
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}

	public class JSONNode
	{
		// Undefined for a missing node.
		protected JsonElement element;

		internal static JSONNode Wrap(JsonElement e)
		{
			JSONNode n = e.ValueKind == JsonValueKind.Array ? new JSONArray() : new JSONNode();
			n.element = e;
			return n;
		}

		bool IsMissing { get { return element.ValueKind == JsonValueKind.Undefined; } }

		public JSONNode this[string key]
		{
			get
			{
				JsonElement e;
				if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out e))
					return Wrap(e);
				return new JSONNode();
			}
		}

		// Strings as they are, numbers and literals as written; "" for objects, arrays and missing nodes.
		public string Value
		{
			get
			{
				switch (element.ValueKind)
				{
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number:
				case JsonValueKind.True:
				case JsonValueKind.False:
				case JsonValueKind.Null: return element.GetRawText();
				default: return "";
				}
			}
		}

		public int AsInt
		{
			get
			{
				int i;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					return i;
				return (int)AsFloat;
			}
		}

		public float AsFloat
		{
			get
			{
				float f;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
			}
		}

		// Anything that is not an array reads as an empty array.
		public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }

		public override string ToString()
		{
			return IsMissing ? "" : element.GetRawText();
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null)
				return (object)a == null || a.IsMissing || a.element.ValueKind == JsonValueKind.Null;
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

	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		public IEnumerator<JSONNode> GetEnumerator()
		{
			if (element.ValueKind != JsonValueKind.Array)
				yield break;
			foreach (var e in element.EnumerateArray())
				yield return Wrap(e);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
