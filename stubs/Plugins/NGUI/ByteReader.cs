// Replacement for NGUI: ByteReader, reading a text asset's bytes line by line.
using System.Text;
using UnityEngine;

public class ByteReader
{
	byte[] mBuffer;
	int mOffset = 0;

	ByteReader(byte[] bytes)
	{
		mBuffer = bytes ?? new byte[0];
		// A UTF-8 byte order mark is not text.
		if (mBuffer.Length >= 3 && mBuffer[0] == 0xEF && mBuffer[1] == 0xBB && mBuffer[2] == 0xBF)
			mOffset = 3;
	}

	public ByteReader(TextAsset asset) : this(asset != null ? asset.bytes : null)
	{
	}

	// The next line that is not empty, without its line end; null at the end.
	public string ReadLine()
	{
		while (mOffset < mBuffer.Length)
		{
			int start = mOffset;
			while (mOffset < mBuffer.Length && mBuffer[mOffset] != '\n')
				++mOffset;
			int end = mOffset;
			if (mOffset < mBuffer.Length)
				++mOffset;
			if (end > start && mBuffer[end - 1] == '\r')
				--end;
			if (end > start)
				return Encoding.UTF8.GetString(mBuffer, start, end - start);
		}
		return null;
	}
}
