/*
 * A growable byte list with a read cursor: writes append at the end and reads consume bytes from
 * readPos. Count is the total number of bytes, while Length is the number not yet read. Longs use
 * BitConverter's machine byte order, and each string is a 4-byte length followed by its UTF-8
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class ByteBuffer
{
	private List<byte> buffer = new List<byte>();
	private int readPos;

	public int Count()
	{
		return buffer.Count;
	}

	public int Length()
	{
		return buffer.Count - readPos;
	}

	public void Clear()
	{
		buffer.Clear();
		// Clearing also rewinds the cursor, so the next read starts at the new data.
		readPos = 0;
	}

	public byte[] ToArray()
	{
		return buffer.ToArray();
	}

	public void WriteBytes(byte[] data)
	{
		buffer.AddRange(data);
	}

	public void WriteLong(long value)
	{
		buffer.AddRange(BitConverter.GetBytes(value));
	}

	public void WriteString(string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value);
		// The prefix counts bytes, not characters; for example, "é" has a prefix of 2.
		buffer.AddRange(BitConverter.GetBytes(bytes.Length));
		WriteBytes(bytes);
	}

	public byte[] ReadBytes(int length, bool moveReadPos = true)
	{
		// The check throws before the cursor moves, so a rejected read leaves readPos unchanged.
		if (length < 0 || length > Length())
		{
			throw new Exception("ByteBuffer: not enough data to read " + length + " bytes");
		}
		byte[] result = buffer.GetRange(readPos, length).ToArray();
		// Passing false peeks, so the same bytes can be read again.
		if (moveReadPos)
		{
			readPos += length;
		}
		return result;
	}

	public long ReadLong(bool moveReadPos = true)
	{
		return BitConverter.ToInt64(ReadBytes(8, moveReadPos), 0);
	}

	public string ReadString()
	{
		// Reads the 4-byte prefix written by WriteString, then that many bytes.
		int length = BitConverter.ToInt32(ReadBytes(4), 0);
		return Encoding.UTF8.GetString(ReadBytes(length));
	}
}
