using System;
using System.IO;
using System.Text;

public static class StringUtils
{
	[ThreadStatic]
	private static StringBuilder sBuilder;

	// A shared, emptied builder for short-lived string building (one per thread).
	public static StringBuilder GetStringBuilder()
	{
		if (sBuilder == null)
		{
			sBuilder = new StringBuilder(256);
		}
		sBuilder.Length = 0;
		return sBuilder;
	}

	// Reads an int as BinaryWriter.Write(int) wrote it (4 bytes, little-endian).
	public static int ReadIntFromBinary(BinaryReader reader)
	{
		return reader.ReadInt32();
	}
}
