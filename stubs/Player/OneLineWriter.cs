// The Unity player's part: the player's log, one line per message: an exception's stack trace is cut to its first frame outside the runtime.
using System;
using System.IO;
using System.Text;

public sealed class OneLineWriter : TextWriter
{
	readonly TextWriter inner;

	public OneLineWriter(TextWriter inner)
	{
		this.inner = inner;
	}

	public override Encoding Encoding { get { return inner.Encoding; } }

	public override void Write(char value) { inner.Write(value); }

	public override void Write(string value) { inner.Write(value); }

	public override void Write(char[] buffer, int index, int count) { inner.Write(buffer, index, count); }

	public override void WriteLine(string value) { inner.WriteLine(OneLine(value)); }

	public override void Flush() { inner.Flush(); }

	// "message\n   at A.B() in /x/File.cs:line 5\n   at ..." becomes "message  (at A.B() File.cs:5)", the first frame
	// outside the runtime's own code;
	// other lines of a message are joined with " | ".
	public static string OneLine(string value)
	{
		if (value == null || value.IndexOf('\n') < 0)
			return value;
		StringBuilder text = new StringBuilder();
		string frame = null;
		foreach (string raw in value.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			string trimmed = line.Trim();
			if (trimmed.StartsWith("at ") && trimmed.Contains("("))
			{
				if (frame == null || (Library(frame) && !Library(trimmed.Substring(3))))
					frame = Frame(trimmed.Substring(3));
				continue;
			}
			if (trimmed.Length == 0 || trimmed.StartsWith("--- End of"))
				continue;
			if (text.Length > 0)
				text.Append(" | ");
			text.Append(line);
		}
		if (frame != null)
			text.Append("  (at ").Append(frame).Append(')');
		return text.ToString();
	}

	// A frame of the runtime's own code: the frame shown is the first one outside it, in the game or a stand-in.
	static bool Library(string frame)
	{
		return frame.StartsWith("System.") || frame.StartsWith("Interop.") || frame.StartsWith("Microsoft.");
	}

	static string Frame(string frame)
	{
		int source = frame.IndexOf(" in ", StringComparison.Ordinal);
		if (source < 0)
			return frame;
		string file = frame.Substring(source + 4);
		int line = file.LastIndexOf(":line ", StringComparison.Ordinal);
		string number = line < 0 ? "" : ":" + file.Substring(line + 6);
		if (line >= 0)
			file = file.Substring(0, line);
		return frame.Substring(0, source) + " " + Path.GetFileName(file) + number;
	}
}
