/*
 * Computes a 16-byte digest from a byte array with an MD5-style compression. Four 32-bit state
 * words start at fixed constants. Each full 64-byte block of input is loaded as sixteen words and
 * mixed into the state by runs of 64 add-and-rotate steps. Input is not padded and no length is
 * mixed in, so bytes past the last multiple of 64 never change the result. All working state lives
 * in locals of the static method, so concurrent calls share nothing.
 */
using System;
using System.Security.Cryptography;

namespace ixletor.MessageView
{
	/// <summary>
	/// Stateless utility: it holds only constants and cannot be instantiated.
	/// </summary>
	internal class HashComputer
	{
		/// <summary>
		/// Left-rotation amounts for the four step groups, named by group and position: 7/12/17/22,
		/// 5/9/14/20, 4/11/16/23 and 6/10/15/21, the same values written as literals inside
		/// ComputeDigest.
		/// </summary>
		private const int Shift11 = 7;

		private const int Shift12 = 12;

		private const int Shift13 = 17;

		private const int Shift14 = 22;

		private const int Shift21 = 5;

		private const int Shift22 = 9;

		private const int Shift23 = 14;

		private const int Shift24 = 20;

		private const int Shift31 = 4;

		private const int Shift32 = 11;

		private const int Shift33 = 16;

		private const int Shift34 = 23;

		private const int Shift41 = 6;

		private const int Shift42 = 10;

		private const int Shift43 = 15;

		private const int Shift44 = 21;

		/// <summary>
		/// Private so the class is only reached through its static method.
		/// </summary>
		private HashComputer()
		{
		}

		/// <summary>
		/// Returns the four state words as 16 bytes. A null array throws NullReferenceException at
		/// A_0.Length. An array shorter than 64 bytes runs no block and returns the initial state
		/// as bytes.
		/// </summary>
		public static byte[] ComputeDigest(byte[] A_0)
		{
			// Integer division already truncates, so num is the length rounded down to a multiple
			// of 64. For example, 150 bytes gives 150 / 64 = 2 and num = 128, so two blocks run
			// and the last 22 bytes are never read.
			int num = (int)Math.Floor((double)(A_0.Length / 64)) * 64;
			// array holds the current block as sixteen uint words; array2 receives the finished
			// digest bytes.
			uint[] array = new uint[16];
			byte[] array2 = new byte[16];
			// num2, num3, num4 and num5 are the four state words, and they are written out in that
			// order at the end.
			uint num2 = 1648829329u;
			uint num3 = 4021136521u;
			uint num4 = 2286596339u;
			uint num5 = 892490868u;
			// One pass per full 64-byte block.
			for (int i = 0; i < num; i += 64)
			{
				// Buffer.BlockCopy copies raw memory, so the sixteen words are read in the
				// machine's byte order, which is little-endian on x86 and x64.
				Buffer.BlockCopy(A_0, 0, array, 0, 64);
				// The whole 64-step sequence runs five times per block, each run continuing from
				// the state the previous one left.
				for (int j = 0; j < 5; j++)
				{
					// First group: a step adds a selector function of the other three words, a
					// message word and a constant, then rotates. The selector takes bits of the
					// second input where the first input is set, and bits of the third elsewhere.
					// Message words are read in order 0 to 15, and all sums wrap modulo 2^32 in
					// unchecked uint arithmetic.
					num2 += ((num3 & num4) | (~num3 & num5)) + array[0] + 3614090360u;
					// (s % 32 + 32) % 32 equals s for every shift used here (7 stays 7), so the
					// expression is a plain left rotation by s. Bits pushed out on the left come
					// back on the right, which holds while s is between 1 and 31.
					num2 = (num2 << (int)((7u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (7u % 32u + 32u) % 32u));
					// The target word cycles num2, num5, num4, num3, and each step reads the other
					// three, so every step depends on the three results before it.
					num5 += ((num2 & num3) | (~num2 & num4)) + array[1] + 3905402710u;
					num5 = (num5 << (int)((12u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (12u % 32u + 32u) % 32u));
					num4 += ((num5 & num2) | (~num5 & num3)) + array[2] + 606105819u;
					num4 = (num4 << (int)((17u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (17u % 32u + 32u) % 32u));
					num3 += ((num4 & num5) | (~num4 & num2)) + array[3] + 3250441966u;
					num3 = (num3 << (int)((22u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (22u % 32u + 32u) % 32u));
					num2 += ((num3 & num4) | (~num3 & num5)) + array[4] + 4118548399u;
					num2 = (num2 << (int)((7u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (7u % 32u + 32u) % 32u));
					num5 += ((num2 & num3) | (~num2 & num4)) + array[5] + 1200080426u;
					num5 = (num5 << (int)((12u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (12u % 32u + 32u) % 32u));
					num4 += ((num5 & num2) | (~num5 & num3)) + array[6] + 2821735955u;
					num4 = (num4 << (int)((17u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (17u % 32u + 32u) % 32u));
					num3 += ((num4 & num5) | (~num4 & num2)) + array[7] + 4249261313u;
					num3 = (num3 << (int)((22u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (22u % 32u + 32u) % 32u));
					num2 += ((num3 & num4) | (~num3 & num5)) + array[8] + 1770035416u;
					num2 = (num2 << (int)((7u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (7u % 32u + 32u) % 32u));
					num5 += ((num2 & num3) | (~num2 & num4)) + array[9] + 2336552879u;
					num5 = (num5 << (int)((12u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (12u % 32u + 32u) % 32u));
					num4 += ((num5 & num2) | (~num5 & num3)) + array[10] + 4294925233u;
					num4 = (num4 << (int)((17u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (17u % 32u + 32u) % 32u));
					num3 += ((num4 & num5) | (~num4 & num2)) + array[11] + 2304563134u;
					num3 = (num3 << (int)((22u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (22u % 32u + 32u) % 32u));
					num2 += ((num3 & num4) | (~num3 & num5)) + array[12] + 1804603682u;
					num2 = (num2 << (int)((7u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (7u % 32u + 32u) % 32u));
					num5 += ((num2 & num3) | (~num2 & num4)) + array[13] + 4254626195u;
					num5 = (num5 << (int)((12u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (12u % 32u + 32u) % 32u));
					num4 += ((num5 & num2) | (~num5 & num3)) + array[14] + 2792965006u;
					num4 = (num4 << (int)((17u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (17u % 32u + 32u) % 32u));
					num3 += ((num4 & num5) | (~num4 & num2)) + array[15] + 1236535329u;
					num3 = (num3 << (int)((22u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (22u % 32u + 32u) % 32u));
					// Second group: the selector is driven by the third input ((x & z) | (y &
					// ~z)). Message words start at 1 and step by 5 modulo 16: 1, 6, 11, 0, 5 and
					// so on.
					num2 += ((num3 & num5) | (num4 & ~num5)) + array[1] + 4129170786u;
					num2 = (num2 << (int)((5u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (5u % 32u + 32u) % 32u));
					num5 += ((num2 & num4) | (num3 & ~num4)) + array[6] + 3225465664u;
					num5 = (num5 << (int)((9u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (9u % 32u + 32u) % 32u));
					num4 += ((num5 & num3) | (num2 & ~num3)) + array[11] + 643717713u;
					num4 = (num4 << (int)((14u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (14u % 32u + 32u) % 32u));
					num3 += ((num4 & num2) | (num5 & ~num2)) + array[0] + 3921069994u;
					num3 = (num3 << (int)((20u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (20u % 32u + 32u) % 32u));
					num2 += ((num3 & num5) | (num4 & ~num5)) + array[5] + 3593408605u;
					num2 = (num2 << (int)((5u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (5u % 32u + 32u) % 32u));
					num5 += ((num2 & num4) | (num3 & ~num4)) + array[10] + 38016083u;
					num5 = (num5 << (int)((9u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (9u % 32u + 32u) % 32u));
					num4 += ((num5 & num3) | (num2 & ~num3)) + array[15] + 3634488961u;
					num4 = (num4 << (int)((14u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (14u % 32u + 32u) % 32u));
					num3 += ((num4 & num2) | (num5 & ~num2)) + array[4] + 3889429448u;
					num3 = (num3 << (int)((20u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (20u % 32u + 32u) % 32u));
					num2 += ((num3 & num5) | (num4 & ~num5)) + array[9] + 568446438u;
					num2 = (num2 << (int)((5u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (5u % 32u + 32u) % 32u));
					num5 += ((num2 & num4) | (num3 & ~num4)) + array[14] + 3275163606u;
					num5 = (num5 << (int)((9u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (9u % 32u + 32u) % 32u));
					num4 += ((num5 & num3) | (num2 & ~num3)) + array[3] + 4107603335u;
					num4 = (num4 << (int)((14u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (14u % 32u + 32u) % 32u));
					num3 += ((num4 & num2) | (num5 & ~num2)) + array[8] + 1163531501u;
					num3 = (num3 << (int)((20u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (20u % 32u + 32u) % 32u));
					num2 += ((num3 & num5) | (num4 & ~num5)) + array[13] + 2850285829u;
					num2 = (num2 << (int)((5u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (5u % 32u + 32u) % 32u));
					num5 += ((num2 & num4) | (num3 & ~num4)) + array[2] + 4243563512u;
					num5 = (num5 << (int)((9u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (9u % 32u + 32u) % 32u));
					num4 += ((num5 & num3) | (num2 & ~num3)) + array[7] + 1735328473u;
					num4 = (num4 << (int)((14u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (14u % 32u + 32u) % 32u));
					num3 += ((num4 & num2) | (num5 & ~num2)) + array[12] + 2368359562u;
					num3 = (num3 << (int)((20u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (20u % 32u + 32u) % 32u));
					// Third group: a three-way XOR of the other words. Message words start at 5
					// and step by 3 modulo 16: 5, 8, 11, 14, 1 and so on.
					num2 += (num3 ^ num4 ^ num5) + array[5] + 4294588738u;
					num2 = (num2 << (int)((4u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (4u % 32u + 32u) % 32u));
					num5 += (num2 ^ num3 ^ num4) + array[8] + 2272392833u;
					num5 = (num5 << (int)((11u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (11u % 32u + 32u) % 32u));
					num4 += (num5 ^ num2 ^ num3) + array[11] + 1839030562u;
					num4 = (num4 << (int)((16u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (16u % 32u + 32u) % 32u));
					num3 += (num4 ^ num5 ^ num2) + array[14] + 4259657740u;
					num3 = (num3 << (int)((23u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (23u % 32u + 32u) % 32u));
					num2 += (num3 ^ num4 ^ num5) + array[1] + 2763975236u;
					num2 = (num2 << (int)((4u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (4u % 32u + 32u) % 32u));
					num5 += (num2 ^ num3 ^ num4) + array[4] + 1272893353u;
					num5 = (num5 << (int)((11u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (11u % 32u + 32u) % 32u));
					num4 += (num5 ^ num2 ^ num3) + array[7] + 4139469664u;
					num4 = (num4 << (int)((16u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (16u % 32u + 32u) % 32u));
					num3 += (num4 ^ num5 ^ num2) + array[10] + 3200236656u;
					num3 = (num3 << (int)((23u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (23u % 32u + 32u) % 32u));
					num2 += (num3 ^ num4 ^ num5) + array[13] + 681279174u;
					num2 = (num2 << (int)((4u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (4u % 32u + 32u) % 32u));
					num5 += (num2 ^ num3 ^ num4) + array[0] + 3936430074u;
					num5 = (num5 << (int)((11u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (11u % 32u + 32u) % 32u));
					num4 += (num5 ^ num2 ^ num3) + array[3] + 3572445317u;
					num4 = (num4 << (int)((16u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (16u % 32u + 32u) % 32u));
					num3 += (num4 ^ num5 ^ num2) + array[6] + 76029189u;
					num3 = (num3 << (int)((23u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (23u % 32u + 32u) % 32u));
					num2 += (num3 ^ num4 ^ num5) + array[9] + 3654602809u;
					num2 = (num2 << (int)((4u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (4u % 32u + 32u) % 32u));
					num5 += (num2 ^ num3 ^ num4) + array[12] + 3873151461u;
					num5 = (num5 << (int)((11u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (11u % 32u + 32u) % 32u));
					num4 += (num5 ^ num2 ^ num3) + array[15] + 530742520u;
					num4 = (num4 << (int)((16u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (16u % 32u + 32u) % 32u));
					num3 += (num4 ^ num5 ^ num2) + array[2] + 3299628645u;
					num3 = (num3 << (int)((23u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (23u % 32u + 32u) % 32u));
					// Fourth group: an XOR with an OR-with-complement, y ^ (x | ~z). Message words
					// are multiples of 7 modulo 16: 0, 7, 14, 5, 12 and so on.
					num2 += (num4 ^ (num3 | ~num5)) + array[0] + 4096336452u;
					num2 = (num2 << (int)((6u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (6u % 32u + 32u) % 32u));
					num5 += (num3 ^ (num2 | ~num4)) + array[7] + 1126891415u;
					num5 = (num5 << (int)((10u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (10u % 32u + 32u) % 32u));
					num4 += (num2 ^ (num5 | ~num3)) + array[14] + 2878612391u;
					num4 = (num4 << (int)((15u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (15u % 32u + 32u) % 32u));
					num3 += (num5 ^ (num4 | ~num2)) + array[5] + 4237533241u;
					num3 = (num3 << (int)((21u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (21u % 32u + 32u) % 32u));
					num2 += (num4 ^ (num3 | ~num5)) + array[12] + 1700485571u;
					num2 = (num2 << (int)((6u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (6u % 32u + 32u) % 32u));
					num5 += (num3 ^ (num2 | ~num4)) + array[3] + 2399980690u;
					num5 = (num5 << (int)((10u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (10u % 32u + 32u) % 32u));
					num4 += (num2 ^ (num5 | ~num3)) + array[10] + 4293915773u;
					num4 = (num4 << (int)((15u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (15u % 32u + 32u) % 32u));
					num3 += (num5 ^ (num4 | ~num2)) + array[1] + 2240044497u;
					num3 = (num3 << (int)((21u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (21u % 32u + 32u) % 32u));
					num2 += (num4 ^ (num3 | ~num5)) + array[8] + 1873313359u;
					num2 = (num2 << (int)((6u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (6u % 32u + 32u) % 32u));
					num5 += (num3 ^ (num2 | ~num4)) + array[15] + 4264355552u;
					num5 = (num5 << (int)((10u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (10u % 32u + 32u) % 32u));
					num4 += (num2 ^ (num5 | ~num3)) + array[6] + 2734768916u;
					num4 = (num4 << (int)((15u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (15u % 32u + 32u) % 32u));
					num3 += (num5 ^ (num4 | ~num2)) + array[13] + 1309151649u;
					num3 = (num3 << (int)((21u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (21u % 32u + 32u) % 32u));
					num2 += (num4 ^ (num3 | ~num5)) + array[4] + 4149444226u;
					num2 = (num2 << (int)((6u % 32u + 32u) % 32u)) | (num2 >> (int)(32u - (6u % 32u + 32u) % 32u));
					num5 += (num3 ^ (num2 | ~num5)) + array[11] + 3174756917u;
					num5 = (num5 << (int)((10u % 32u + 32u) % 32u)) | (num5 >> (int)(32u - (10u % 32u + 32u) % 32u));
					num4 += (num2 ^ (num5 | ~num3)) + array[2] + 718787259u;
					num4 = (num4 << (int)((15u % 32u + 32u) % 32u)) | (num4 >> (int)(32u - (15u % 32u + 32u) % 32u));
					num3 += (num5 ^ (num4 | ~num2)) + array[9] + 3951481745u;
					num3 = (num3 << (int)((21u % 32u + 32u) % 32u)) | (num3 >> (int)(32u - (21u % 32u + 32u) % 32u));
				}
			}
			// The block words are zeroed before returning, so input data does not stay in the
			// buffer; only the state words are carried out.
			Array.Clear(array, 0, 16);
			uint[] array3 = new uint[]
			{
				num2,
				num3,
				num4,
				num5
			};
			// The output bytes are the four words in raw memory order, so their layout follows
			// machine endianness just as the input load does.
			Buffer.BlockCopy(array3, 0, array2, 0, 16);
			return array2;
		}
	}
}
