// Stands in for CLZF2, the C# port of the LZF codec: real LZF compression (liblzf stream format, no header).
using System;
using System.IO;

public static class CLZF2
{
	const int HashLog = 14;
	const int MaxLiteral = 32;
	const int MaxOffset = 1 << 13;
	const int MaxMatch = (1 << 8) + (1 << 3);

	public static byte[] Compress(byte[] input)
	{
		int n = input.Length;
		MemoryStream output = new MemoryStream(n / 2 + 16);
		int[] table = new int[1 << HashLog];
		int ip = 0, literalStart = 0;
		while (ip + 2 < n)
		{
			int h = Hash(input, ip);
			int r = table[h] - 1;
			table[h] = ip + 1;
			if (r >= 0 && ip - r <= MaxOffset && input[r] == input[ip] && input[r + 1] == input[ip + 1] && input[r + 2] == input[ip + 2])
			{
				int maxLen = Math.Min(MaxMatch, n - ip);
				int len = 3;
				while (len < maxLen && input[r + len] == input[ip + len])
					len++;
				WriteLiterals(output, input, literalStart, ip);
				int off = ip - r - 1;
				int lenField = len - 2;
				if (lenField < 7)
				{
					output.WriteByte((byte)((lenField << 5) | (off >> 8)));
				}
				else
				{
					output.WriteByte((byte)((7 << 5) | (off >> 8)));
					output.WriteByte((byte)(lenField - 7));
				}
				output.WriteByte((byte)off);
				for (int k = ip + 1; k < ip + len && k + 2 < n; k++)
					table[Hash(input, k)] = k + 1;
				ip += len;
				literalStart = ip;
			}
			else
			{
				ip++;
			}
		}
		WriteLiterals(output, input, literalStart, n);
		return output.ToArray();
	}

	public static byte[] Decompress(byte[] input)
	{
		byte[] output = new byte[input.Length * 2 + 16];
		int ip = 0, op = 0;
		while (ip < input.Length)
		{
			int ctrl = input[ip++];
			int count;
			int from;
			if (ctrl < MaxLiteral)
			{
				count = ctrl + 1;
				if (ip + count > input.Length)
					throw new InvalidDataException("LZF literal run past the end of the input");
				output = Room(output, op + count);
				Buffer.BlockCopy(input, ip, output, op, count);
				ip += count;
				op += count;
				continue;
			}
			count = ctrl >> 5;
			if (count == 7)
				count += input[ip++];
			count += 2;
			from = op - ((ctrl & 0x1f) << 8) - input[ip++] - 1;
			if (from < 0)
				throw new InvalidDataException("LZF back reference before the start of the output");
			output = Room(output, op + count);
			for (int i = 0; i < count; i++)
				output[op++] = output[from + i];
		}
		Array.Resize(ref output, op);
		return output;
	}

	static byte[] Room(byte[] buffer, int needed)
	{
		if (needed > buffer.Length)
			Array.Resize(ref buffer, Math.Max(needed, buffer.Length * 2));
		return buffer;
	}

	static int Hash(byte[] data, int i)
	{
		uint v = (uint)((data[i] << 16) | (data[i + 1] << 8) | data[i + 2]);
		return (int)((v * 2654435761u) >> (32 - HashLog));
	}

	static void WriteLiterals(MemoryStream output, byte[] input, int from, int to)
	{
		while (from < to)
		{
			int count = Math.Min(MaxLiteral, to - from);
			output.WriteByte((byte)(count - 1));
			output.Write(input, from, count);
			from += count;
		}
	}
}
