/*
 * Generates random strings by drawing characters from a fixed set copied from the constructor
 * argument.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.util
{
	public class RandomString
	{
		private char[] symbols;

		private readonly Random random = new Random();

		public RandomString(String container) 
		{
			symbols = new char[container.Length];
			for (int idx = 0; idx < container.Length; ++idx)
				symbols[idx] = container[idx];
		}

		//return this random string for given length
		public virtual String nextString(int length)
		{
			char[] buf = new char[length];
			for (int idx = 0; idx < length; ++idx) 
				buf[idx] = symbols[random.Next(symbols.Length)];
			return new String(buf);
		}
	}
}
