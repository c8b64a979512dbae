/*
 * String helpers: an offset prefix test, a single-delimiter split, conversion between strings and
 * sbyte arrays in UTF-8 or a named encoding, and an MD5 hex digest.
 */
using System;
using System.Security.Cryptography;

namespace cn.dalrerio.peltalin.checkout.util
{
    internal static class StringHelperClass
	{
		
		internal static bool StartsWith(String self, String prefix, int toffset)
		{
			// IndexOf searches the whole rest of the string, so the prefix counts only when its
			// first occurrence starts exactly at toffset; an empty prefix returns toffset and so
			// gives true.
			return self.IndexOf(prefix, toffset) == toffset;
		}

		internal static System.String[] Split(System.String self, System.String delimiter, bool removeEmptyEntries)
		{
			if (removeEmptyEntries)
			{
				return self.Split(new[] {delimiter}, StringSplitOptions.RemoveEmptyEntries);
			}
			else
			{
				return self.Split(new[] {delimiter}, StringSplitOptions.None);
			}
		}
		
		internal static System.String NewString(sbyte[] bytes)
		{
			return NewString(bytes, 0, bytes.Length);
		}
		
		internal static System.String NewString(sbyte[] bytes, int index, int count)
		{
				// The sbyte array is reinterpreted as byte[] through an object cast, without
				// copying, which the runtime permits for integer arrays of the same element size.
				return System.Text.Encoding.UTF8.GetString((byte[]) (System.Array) bytes, index, count);
		}
		
		internal static System.String NewString(sbyte[] bytes, System.String encoding)
		{
			return NewString(bytes, 0, bytes.Length, encoding);		
		}
		
		internal static System.String NewString(sbyte[] bytes, int index, int count, System.String encoding)
		{
			// Encoding.GetEncoding throws ArgumentException for an unknown encoding name.
			return System.Text.Encoding.GetEncoding(encoding).GetString((byte[]) (System.Array) bytes, index, count);
		}
		
		internal static sbyte[] GetBytes(System.String self)
		{
			return GetSBytesForEncoding(System.Text.Encoding.UTF8, self);
		}
		
		internal static sbyte[] GetBytes(System.String self, System.String encoding)
		{
            return GetSBytesForEncoding(System.Text.Encoding.GetEncoding(encoding), self);
		}

        private static sbyte[] GetSBytesForEncoding(System.Text.Encoding encoding, System.String s)
        {
            // The array is sized from GetByteCount so that GetBytes fills it exactly.
            var byteCount = encoding.GetByteCount(s);
            var sbytes = new sbyte[byteCount];
            encoding.GetBytes(s, 0, s.Length, (byte[])(System.Array)sbytes, 0);
            return sbytes;
        }

        public static string getMd5Str32(string str)
        {
            MD5 md5 = MD5.Create();//实例化一个md5对像
            // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
            // Each byte is formatted with "X2", padded to two hex digits, so the result is always
            // 32 characters.
            string hex = string.Join("", Array.ConvertAll(hash, x => x.ToString("X2")));
            // The hex letters come out in uppercase, A to F, because of the X2 format.
            return hex;
        }
	}
}
