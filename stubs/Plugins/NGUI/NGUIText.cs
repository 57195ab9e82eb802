// Replacement for NGUI: NGUIText, text measuring and wrapping with the settings of the label last prepared.
using System.Text;
using UnityEngine;

public static class NGUIText
{
	// Set by UILabel.UpdateNGUIText: the glyph size and the width to print in.
	internal static int fontSize = 16;
	internal static int rectWidth = 1000000;

	// A plain font's metrics: a full-width glyph (Hangul, kana, CJK, full-width forms) is fontSize
	// wide, any other half of it; a line is fontSize high.
	static float GlyphWidth(char c)
	{
		bool wide = (c >= 0x1100 && c <= 0x11FF) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
			|| (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6);
		return wide ? fontSize : fontSize * 0.5f;
	}

	// The size that the text takes when printed, symbols left out; lines break at '\n' only.
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text))
			return Vector2.zero;
		string[] lines = StripSymbols(text).Split('\n');
		float widest = 0f;
		foreach (string line in lines)
		{
			float w = 0f;
			foreach (char c in line)
				w += GlyphWidth(c);
			widest = Mathf.Max(widest, w);
		}
		return new Vector2(widest, lines.Length * fontSize);
	}

	// Breaks the text into lines that fit rectWidth (at a space where there is one) and keeps at most
	// lineLimit of them.
	internal static string WrapText(string text, int lineLimit)
	{
		if (string.IsNullOrEmpty(text))
			return "";
		lineLimit = Mathf.Max(lineLimit, 1);

		StringBuilder result = new StringBuilder();
		int lineCount = 0;
		foreach (string paragraph in text.Split('\n'))
		{
			string rest = paragraph;
			do
			{
				int cut = FitLength(rest);
				if (lineCount > 0)
					result.Append('\n');
				result.Append(rest.Substring(0, cut).TrimEnd(' '));
				rest = rest.Substring(cut).TrimStart(' ');
				if (++lineCount >= lineLimit)
					return result.ToString();
			}
			while (rest.Length > 0);
		}
		return result.ToString();
	}

	// How many characters of the text fit on one line; at least one.
	static int FitLength(string text)
	{
		float w = 0f;
		int lastSpace = -1;
		int i = 0;
		while (i < text.Length)
		{
			int symbol = SymbolLength(text, i);
			if (symbol > 0)
			{
				i += symbol;
				continue;
			}
			w += GlyphWidth(text[i]);
			if (w > rectWidth && i > 0)
				return lastSpace > 0 ? lastSpace + 1 : i;
			if (text[i] == ' ')
				lastSpace = i;
			++i;
		}
		return text.Length;
	}

	// Removes NGUI's markup: colours [rrggbb] / [rrggbbaa], [-], [b] [i] [u] [s] [sub] [sup] [c]
	// and their closing forms, [url=...] and [/url].
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		StringBuilder sb = new StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length)
		{
			int symbol = SymbolLength(text, i);
			if (symbol > 0)
			{
				i += symbol;
				continue;
			}
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	// The length of the markup symbol that starts at index, or 0.
	static int SymbolLength(string text, int index)
	{
		if (text[index] != '[')
			return 0;
		int close = text.IndexOf(']', index + 1);
		if (close < 0)
			return 0;
		string inner = text.Substring(index + 1, close - index - 1);
		switch (inner)
		{
			case "-":
			case "b": case "/b":
			case "i": case "/i":
			case "u": case "/u":
			case "s": case "/s":
			case "c": case "/c":
			case "sub": case "/sub":
			case "sup": case "/sup":
			case "/url":
				return close - index + 1;
		}
		if (inner.StartsWith("url="))
			return close - index + 1;
		if ((inner.Length == 6 || inner.Length == 8) && IsHex(inner))
			return close - index + 1;
		return 0;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s)
		{
			if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')))
				return false;
		}
		return true;
	}
}
