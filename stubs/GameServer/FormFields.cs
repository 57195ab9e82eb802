// Stand-in for the game's web server: reads the fields of a posted form (urlencoded or multipart).
using System;
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
	public static class FormFields
	{
		public static Dictionary<string, string> Parse(string contentType, byte[] body)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			if (body == null || body.Length == 0)
				return fields;

			string text = Encoding.UTF8.GetString(body);
			string boundary = Boundary(contentType);
			if (boundary != null)
				ParseMultipart(text, boundary, fields);
			else
				ParseUrlEncoded(text, fields);
			return fields;
		}

		static string Boundary(string contentType)
		{
			if (contentType == null || !contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
				return null;
			foreach (string part in contentType.Split(';'))
			{
				string p = part.Trim();
				if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
					return p.Substring("boundary=".Length).Trim('"');
			}
			return null;
		}

		static void ParseUrlEncoded(string text, Dictionary<string, string> fields)
		{
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int eq = pair.IndexOf('=');
				string name = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				fields[Unescape(name)] = Unescape(value);
			}
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		static void ParseMultipart(string text, string boundary, Dictionary<string, string> fields)
		{
			string[] parts = text.Split(new string[] { "--" + boundary }, StringSplitOptions.None);
			foreach (string part in parts)
			{
				int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (headEnd < 0)
					continue;
				string head = part.Substring(0, headEnd);
				string value = part.Substring(headEnd + 4);
				if (value.EndsWith("\r\n", StringComparison.Ordinal))
					value = value.Substring(0, value.Length - 2);

				int nameAt = head.IndexOf("name=\"", StringComparison.Ordinal);
				if (nameAt < 0)
					continue;
				nameAt += "name=\"".Length;
				int nameEnd = head.IndexOf('"', nameAt);
				if (nameEnd < 0)
					continue;
				fields[head.Substring(nameAt, nameEnd - nameAt)] = value;
			}
		}
	}
}
