// Stand-in for Zenmetor.RuntimeDataProtection.Encrypted<T> (the maker's runtime data protection): the value is kept
// XOR-masked with a random key in memory and given back unmasked.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Zenmetor.RuntimeDataProtection
{
	[Serializable]
	public struct Encrypted<T> where T : unmanaged
	{
		private byte[] masked;
		private byte[] key;

		public Encrypted(T value)
		{
			byte[] plain = new byte[Unsafe.SizeOf<T>()];
			MemoryMarshal.Write(plain, in value);
			key = RandomNumberGenerator.GetBytes(plain.Length);
			masked = Mask(plain, key);
		}

		public T Get()
		{
			if (masked == null)
			{
				return default(T);
			}
			return MemoryMarshal.Read<T>(Mask(masked, key));
		}

		public override string ToString()
		{
			return Get().ToString();
		}

		public static implicit operator Encrypted<T>(T value)
		{
			return new Encrypted<T>(value);
		}

		public static implicit operator T(Encrypted<T> value)
		{
			return value.Get();
		}

		private static byte[] Mask(byte[] data, byte[] key)
		{
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				result[i] = (byte)(data[i] ^ key[i]);
			}
			return result;
		}
	}
}
