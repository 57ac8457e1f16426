using System;

// Packs small values into the bits of an int (bit 0 = lowest).
public static class BitUtil
{
	private static uint Mask(int start, int length)
	{
		uint bits = length >= 32 ? uint.MaxValue : (1u << length) - 1u;
		return bits << start;
	}

	// Writes the low 'length' bits of value into target from bit 'start'.
	public static void SetBits(int start, int length, int value, ref int target)
	{
		uint mask = Mask(start, length);
		uint result = ((uint)target & ~mask) | (((uint)value << start) & mask);
		target = (int)result;
	}

	public static void SetBits(int bit, bool on, ref int target)
	{
		SetBits(bit, 1, on ? 1 : 0, ref target);
	}

	public static int ReadBitsAsInt(int start, int length, int data)
	{
		return (int)(((uint)data & Mask(start, length)) >> start);
	}

	public static bool ReadBitsAsBool(int bit, int data)
	{
		return ReadBitsAsInt(bit, 1, data) != 0;
	}

	public static T ReadBitsAsEnum<T>(int start, int length, int data)
	{
		return (T)Enum.ToObject(typeof(T), ReadBitsAsInt(start, length, data));
	}
}
