/*
 * Converts between byte arrays and hexadecimal text at two characters per byte, high nibble first,
 * and writes uppercase digits.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

public class HexHelper
{
	public static byte[] HexStringToByteArray(string hex)
	{
		if (hex.Length % 2 != 0)
			throw new ArgumentException("hex string must contain an even number of digits");

		byte[] raw = new byte[hex.Length >> 1];
		for (int i = 0; i < (hex.Length >> 1); i++) {
			raw [i] = (byte)((GetHexValue (hex [i << 1]) << 4) + (GetHexValue (hex [(i << 1) + 1])));
		}
		return raw;
	}

	private static int GetHexValue(char hex)
	{
		int val = (int)hex;
		// Subtracts 48 for '0'-'9' (codes below 58), 55 for 'A'-'F' (below 97) and 87 for
		// lowercase; e.g. 'b' is 98, giving 11.
		return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
	}

	public static string ToHexString(byte[] bytes)
	{
		char[] c = new char[bytes.Length * 2];
		
		byte b;
		
		for(int i=0; i<bytes.Length; ++i) {
			b = ((byte) (bytes[i] >> 4));
			// Nibbles 10-15 add 0x37 to land on 'A'-'F', and 0-9 add 0x30 to land on '0'-'9'.
			c[i*2] = (char)(b > 9 ? b + 0x37 : b + 0x30);
			b = ((byte) (bytes[i] & 0xF));
			c[i*2+1] = (char)(b > 9 ? b + 0x37 : b + 0x30);
		}
		
		return new string(c);
		
	}

}
