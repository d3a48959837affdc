/*
 * Two self-checks build the same pair of byte arrays from a seeded pseudo-random sequence, hash
 * each with MD5 and compare one byte of each digest. Neither check reads input or shared state, so
 * each gives the same answer on every call for a given Random implementation. The two checks
 * differ only in which digest bytes they compare. SeededByte is the only source of data, and since
 * it starts a new generator on each call, the order of the assignments does not matter.
 */
using System;
using System.Security.Cryptography;

namespace ixletor.MessageView
{
	internal class IntegrityChecker
	{
		/// <summary>
		/// Private so only the static checks are used.
		/// </summary>
		private IntegrityChecker()
		{
		}

		/// <summary>
		/// Returns true when byte 15 of the MD5 digest of the 67-byte array equals byte 8 of the
		/// digest of the 23-byte array.
		/// </summary>
		public static bool CheckPrimaryHash()
		{
			// Every index of both arrays, 0 to 66 and 0 to 22, is assigned exactly once below, so
			// no slot keeps its default zero.
			byte[] array = new byte[67];
			byte[] array2 = new byte[23];
			// Assignments to the two arrays are interleaved and out of index order. Because each
			// SeededByte call is independent, reordering them changes nothing.
			array[0] = IntegrityChecker.SeededByte(794);
			array[1] = IntegrityChecker.SeededByte(566);
			array[9] = IntegrityChecker.SeededByte(153);
			array[21] = IntegrityChecker.SeededByte(842);
			array[2] = IntegrityChecker.SeededByte(383);
			array[13] = IntegrityChecker.SeededByte(97);
			array[3] = IntegrityChecker.SeededByte(7);
			array[5] = IntegrityChecker.SeededByte(284);
			array[6] = IntegrityChecker.SeededByte(154);
			array[26] = IntegrityChecker.SeededByte(245);
			array[7] = IntegrityChecker.SeededByte(234);
			array[8] = IntegrityChecker.SeededByte(91);
			array[10] = IntegrityChecker.SeededByte(295);
			array[12] = IntegrityChecker.SeededByte(199);
			array[25] = IntegrityChecker.SeededByte(692);
			array[14] = IntegrityChecker.SeededByte(50);
			array[15] = IntegrityChecker.SeededByte(513);
			array[16] = IntegrityChecker.SeededByte(176);
			array[17] = IntegrityChecker.SeededByte(355);
			array[18] = IntegrityChecker.SeededByte(161);
			array[20] = IntegrityChecker.SeededByte(343);
			array[23] = IntegrityChecker.SeededByte(146);
			// Positions given the same argument get the same byte; 794 is used here and for index
			// 0.
			array[24] = IntegrityChecker.SeededByte(794);
			array2[19] = IntegrityChecker.SeededByte(6);
			array[27] = IntegrityChecker.SeededByte(79);
			array[45] = IntegrityChecker.SeededByte(393);
			array[28] = IntegrityChecker.SeededByte(528);
			array[35] = IntegrityChecker.SeededByte(229);
			array[19] = IntegrityChecker.SeededByte(513);
			array[29] = IntegrityChecker.SeededByte(183);
			array[30] = IntegrityChecker.SeededByte(1132);
			array2[5] = IntegrityChecker.SeededByte(282);
			array[36] = IntegrityChecker.SeededByte(176);
			array[31] = IntegrityChecker.SeededByte(314);
			array[54] = IntegrityChecker.SeededByte(394);
			array2[8] = IntegrityChecker.SeededByte(2);
			array[32] = IntegrityChecker.SeededByte(245);
			array[34] = IntegrityChecker.SeededByte(288);
			array[61] = IntegrityChecker.SeededByte(34);
			array[48] = IntegrityChecker.SeededByte(28);
			array[63] = IntegrityChecker.SeededByte(95);
			array[47] = IntegrityChecker.SeededByte(143);
			array[11] = IntegrityChecker.SeededByte(663);
			array[37] = IntegrityChecker.SeededByte(293);
			array[33] = IntegrityChecker.SeededByte(32);
			array[44] = IntegrityChecker.SeededByte(26);
			array[39] = IntegrityChecker.SeededByte(30);
			array2[20] = IntegrityChecker.SeededByte(603);
			array[58] = IntegrityChecker.SeededByte(249);
			array[38] = IntegrityChecker.SeededByte(734);
			array2[17] = IntegrityChecker.SeededByte(692);
			array2[12] = IntegrityChecker.SeededByte(1132);
			array[40] = IntegrityChecker.SeededByte(865);
			array[41] = IntegrityChecker.SeededByte(712);
			array[42] = IntegrityChecker.SeededByte(296);
			array[43] = IntegrityChecker.SeededByte(135);
			array[46] = IntegrityChecker.SeededByte(40);
			array[49] = IntegrityChecker.SeededByte(8);
			array[53] = IntegrityChecker.SeededByte(2);
			array[50] = IntegrityChecker.SeededByte(2);
			array2[22] = IntegrityChecker.SeededByte(5);
			array[51] = IntegrityChecker.SeededByte(603);
			array[52] = IntegrityChecker.SeededByte(663);
			array2[16] = IntegrityChecker.SeededByte(581);
			array2[1] = IntegrityChecker.SeededByte(86);
			array2[21] = IntegrityChecker.SeededByte(141);
			array[55] = IntegrityChecker.SeededByte(222);
			array[56] = IntegrityChecker.SeededByte(1033);
			array2[3] = IntegrityChecker.SeededByte(517);
			array2[9] = IntegrityChecker.SeededByte(193);
			array[57] = IntegrityChecker.SeededByte(272);
			array[59] = IntegrityChecker.SeededByte(115);
			array[4] = IntegrityChecker.SeededByte(686);
			array[60] = IntegrityChecker.SeededByte(55);
			array[62] = IntegrityChecker.SeededByte(144);
			array[22] = IntegrityChecker.SeededByte(692);
			array2[15] = IntegrityChecker.SeededByte(3);
			array[64] = IntegrityChecker.SeededByte(663);
			array[65] = IntegrityChecker.SeededByte(712);
			array[66] = IntegrityChecker.SeededByte(528);
			array2[0] = IntegrityChecker.SeededByte(561);
			array2[2] = IntegrityChecker.SeededByte(112);
			array2[13] = IntegrityChecker.SeededByte(331);
			array2[4] = IntegrityChecker.SeededByte(293);
			array2[6] = IntegrityChecker.SeededByte(282);
			array2[7] = IntegrityChecker.SeededByte(358);
			array2[10] = IntegrityChecker.SeededByte(581);
			array2[11] = IntegrityChecker.SeededByte(59);
			array2[14] = IntegrityChecker.SeededByte(272);
			array2[18] = IntegrityChecker.SeededByte(581);
			// ComputeHash returns a 16-byte digest, so indexes 15 and 8 are within range.
			MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			return mD5CryptoServiceProvider.ComputeHash(array)[15] == mD5CryptoServiceProvider.ComputeHash(array2)[8];
		}

		/// <summary>
		/// Builds exactly the same two arrays as CheckPrimaryHash and differs only in the compared
		/// positions: byte 2 of the first digest against byte 13 of the second. An edit to one
		/// method's argument list is not mirrored in the other.
		/// </summary>
		public static bool CheckSecondaryHash()
		{
			byte[] array = new byte[67];
			byte[] array2 = new byte[23];
			array[0] = IntegrityChecker.SeededByte(794);
			array[1] = IntegrityChecker.SeededByte(566);
			array[9] = IntegrityChecker.SeededByte(153);
			array[21] = IntegrityChecker.SeededByte(842);
			array[2] = IntegrityChecker.SeededByte(383);
			array[13] = IntegrityChecker.SeededByte(97);
			array[3] = IntegrityChecker.SeededByte(7);
			array[5] = IntegrityChecker.SeededByte(284);
			array[6] = IntegrityChecker.SeededByte(154);
			array[26] = IntegrityChecker.SeededByte(245);
			array[7] = IntegrityChecker.SeededByte(234);
			array[8] = IntegrityChecker.SeededByte(91);
			array[10] = IntegrityChecker.SeededByte(295);
			array[12] = IntegrityChecker.SeededByte(199);
			array[25] = IntegrityChecker.SeededByte(692);
			array[14] = IntegrityChecker.SeededByte(50);
			array[15] = IntegrityChecker.SeededByte(513);
			array[16] = IntegrityChecker.SeededByte(176);
			array[17] = IntegrityChecker.SeededByte(355);
			array[18] = IntegrityChecker.SeededByte(161);
			array[20] = IntegrityChecker.SeededByte(343);
			array[23] = IntegrityChecker.SeededByte(146);
			array[24] = IntegrityChecker.SeededByte(794);
			array2[19] = IntegrityChecker.SeededByte(6);
			array[27] = IntegrityChecker.SeededByte(79);
			array[45] = IntegrityChecker.SeededByte(393);
			array[28] = IntegrityChecker.SeededByte(528);
			array[35] = IntegrityChecker.SeededByte(229);
			array[19] = IntegrityChecker.SeededByte(513);
			array[29] = IntegrityChecker.SeededByte(183);
			array[30] = IntegrityChecker.SeededByte(1132);
			array2[5] = IntegrityChecker.SeededByte(282);
			array[36] = IntegrityChecker.SeededByte(176);
			array[31] = IntegrityChecker.SeededByte(314);
			array[54] = IntegrityChecker.SeededByte(394);
			array2[8] = IntegrityChecker.SeededByte(2);
			array[32] = IntegrityChecker.SeededByte(245);
			array[34] = IntegrityChecker.SeededByte(288);
			array[61] = IntegrityChecker.SeededByte(34);
			array[48] = IntegrityChecker.SeededByte(28);
			array[63] = IntegrityChecker.SeededByte(95);
			array[47] = IntegrityChecker.SeededByte(143);
			array[11] = IntegrityChecker.SeededByte(663);
			array[37] = IntegrityChecker.SeededByte(293);
			array[33] = IntegrityChecker.SeededByte(32);
			array[44] = IntegrityChecker.SeededByte(26);
			array[39] = IntegrityChecker.SeededByte(30);
			array2[20] = IntegrityChecker.SeededByte(603);
			array[58] = IntegrityChecker.SeededByte(249);
			array[38] = IntegrityChecker.SeededByte(734);
			array2[17] = IntegrityChecker.SeededByte(692);
			array2[12] = IntegrityChecker.SeededByte(1132);
			array[40] = IntegrityChecker.SeededByte(865);
			array[41] = IntegrityChecker.SeededByte(712);
			array[42] = IntegrityChecker.SeededByte(296);
			array[43] = IntegrityChecker.SeededByte(135);
			array[46] = IntegrityChecker.SeededByte(40);
			array[49] = IntegrityChecker.SeededByte(8);
			array[53] = IntegrityChecker.SeededByte(2);
			array[50] = IntegrityChecker.SeededByte(2);
			array2[22] = IntegrityChecker.SeededByte(5);
			array[51] = IntegrityChecker.SeededByte(603);
			array[52] = IntegrityChecker.SeededByte(663);
			array2[16] = IntegrityChecker.SeededByte(581);
			array2[1] = IntegrityChecker.SeededByte(86);
			array2[21] = IntegrityChecker.SeededByte(141);
			array[55] = IntegrityChecker.SeededByte(222);
			array[56] = IntegrityChecker.SeededByte(1033);
			array2[3] = IntegrityChecker.SeededByte(517);
			array2[9] = IntegrityChecker.SeededByte(193);
			array[57] = IntegrityChecker.SeededByte(272);
			array[59] = IntegrityChecker.SeededByte(115);
			array[4] = IntegrityChecker.SeededByte(686);
			array[60] = IntegrityChecker.SeededByte(55);
			array[62] = IntegrityChecker.SeededByte(144);
			array[22] = IntegrityChecker.SeededByte(692);
			array2[15] = IntegrityChecker.SeededByte(3);
			array[64] = IntegrityChecker.SeededByte(663);
			array[65] = IntegrityChecker.SeededByte(712);
			array[66] = IntegrityChecker.SeededByte(528);
			array2[0] = IntegrityChecker.SeededByte(561);
			array2[2] = IntegrityChecker.SeededByte(112);
			array2[13] = IntegrityChecker.SeededByte(331);
			array2[4] = IntegrityChecker.SeededByte(293);
			array2[6] = IntegrityChecker.SeededByte(282);
			array2[7] = IntegrityChecker.SeededByte(358);
			array2[10] = IntegrityChecker.SeededByte(581);
			array2[11] = IntegrityChecker.SeededByte(59);
			array2[14] = IntegrityChecker.SeededByte(272);
			array2[18] = IntegrityChecker.SeededByte(581);
			MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			return mD5CryptoServiceProvider.ComputeHash(array)[2] == mD5CryptoServiceProvider.ComputeHash(array2)[13];
		}

		/// <summary>
		/// Returns the A_0-th value, counting from 1, drawn from Random(235) with range 0 to 255.
		/// For A_0 = 3 it discards two draws and returns the third. A_0 of 1 or less discards
		/// nothing and returns the first draw. The cost grows linearly with A_0: an argument of
		/// 1132 draws 1132 values, and each check makes 90 calls.
		/// </summary>
		private static byte SeededByte(int A_0)
		{
			// A new generator per call makes the result depend only on A_0 and never on earlier
			// calls.
			Random random = new Random(235);
			for (int i = 1; i < A_0; i++)
			{
				random.Next(256);
			}
			// Next(256) yields 0 to 255, so the cast to byte never truncates.
			return (byte)random.Next(256);
		}
	}
}
