/*
 * Holds an 80-byte licence key: four 16-byte GUID blocks at offsets 0 to 63, then a 16-byte digest
 * at offset 64. A key is made from random GUIDs, copied from raw bytes, or parsed from the 160 hex
 * digits that ToString writes. Encrypt and Decrypt run Rijndael over all 80 bytes, keyed by a
 * DateHash, which is the MD5 of one calendar date. KeyWindow holds those hashes for today and the
 * 59 days before.
 */
namespace ixletor.MessageView {
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Text;

    internal class LicenseKey {
        RijndaelManaged cipher = new RijndaelManaged();
        MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
        byte[] keyData = new byte[80];
        byte[] block = new byte[0x10];

        /// <summary>
        /// data must hold at least 80 bytes or BlockCopy throws. Only the first 80 are copied into
        /// this key's own array, which is what lets Clone give the copy separate bytes.
        /// </summary>
        internal LicenseKey(byte[] data) {
            this.Initialize();
            Buffer.BlockCopy(data, 0, this.keyData, 0, 80);
        }

        /// <summary>
        /// The digest is computed while its slot at offset 64 is still zero, and the 16-byte result
        /// then fills that slot.
        /// </summary>
        public LicenseKey() {
            this.Initialize();
            for (int i = 0; i < 4; i++) {
                Guid.NewGuid().ToByteArray().CopyTo(this.keyData, i * 0x10);
            }
            HashComputer.ComputeDigest(this.keyData).CopyTo(this.keyData, 0x40);
        }

        /// <summary>
        /// Reverses ToString: text needs five slices of 32 hex digits, 160 characters in all, or
        /// the Substring or the Guid parse throws.
        /// </summary>
        public LicenseKey(string text) {
            this.Initialize();
            for (int i = 0; i < 5; i++) {
                Guid part = new Guid(text.Substring(i * 0x20, 0x20));
                part.ToByteArray().CopyTo(this.keyData, i * 0x10);
            }
        }

        public LicenseKey Clone() {
            return new LicenseKey(this.keyData);
        }

        /// <summary>
        /// Eighty bytes is exactly five 128-bit blocks, so the cipher runs without padding, and the
        /// 16-byte MD5 in key.Hash fits the 128-bit key size.
        /// </summary>
        public void Decrypt(DateHash key) {
            this.cipher.Key = key.Hash;
            this.keyData = this.cipher.CreateDecryptor().TransformFinalBlock(this.keyData, 0, 80);
        }

        public void Encrypt(DateHash key) {
            this.cipher.Key = key.Hash;
            this.keyData = this.cipher.CreateEncryptor().TransformFinalBlock(this.keyData, 0, 80);
        }

        public bool IsValid() {
            Random selector = new Random(5);
            byte[] noise;
            if ((selector.Next(2) == 1) && !IntegrityChecker.CheckPrimaryHash()) {
                noise = new byte[new Random().Next(0x13)];
                new Random((DateTime.Now.DayOfYear + DateTime.Now.Second) - 0x2b).NextBytes(noise);
                this.hasher.ComputeHash(noise, this.keyData[new Random().Next(this.keyData.Length)], (noise.Length / 2) - 3);
                return IntegrityChecker.CheckSecondaryHash();
            }
            // The key is valid when the digest recomputed from keyData equals the 16 bytes stored
            // at offset 64, compared as Guids.
            Guid computed = new Guid(HashComputer.ComputeDigest(this.keyData));
            Buffer.BlockCopy(this.keyData, 0x40, this.block, 0, 0x10);
            Guid stored = new Guid(this.block);
            return (computed == stored);
        }
    

        /// <summary>
        /// Each 16-byte block is written as a Guid in N format, which is 32 hex digits with no
        /// hyphens, giving 160 characters in all.
        /// </summary>
        public override string ToString() {
            StringBuilder result = new StringBuilder(160);
            for (int i = 0; i < 5; i++) {
                Buffer.BlockCopy(this.keyData, i * 0x10, this.block, 0, 0x10);
                Guid part = new Guid(this.block);
                result.Append(part.ToString("N"));
            }
            return result.ToString();
        }
    
        /// <summary>
        /// Sets CBC mode with no padding and 128-bit key and block sizes. The key itself is set on
        /// each call from a DateHash.
        /// </summary>
        private void Initialize() {
            this.cipher.Mode = CipherMode.CBC;
            this.cipher.Padding = PaddingMode.None;
            this.cipher.KeySize = 0x80;
            this.cipher.BlockSize = 0x80;
            this.cipher.IV = new byte[0x10];
            this.cipher.IV[0] = 0x10;
            this.cipher.IV[1] = 0xb6;
            this.cipher.IV[2] = 0x7b;
            this.cipher.IV[3] = 0x17;
            this.cipher.IV[4] = 0xc6;
            this.cipher.IV[5] = 0xde;
            this.cipher.IV[6] = 210;
            this.cipher.IV[7] = 7;
            this.cipher.IV[8] = 0x17;
            this.cipher.IV[9] = 0xb0;
            this.cipher.IV[10] = 0x15;
            this.cipher.IV[11] = 0x35;
            this.cipher.IV[12] = 0x51;
            this.cipher.IV[13] = 0xf2;
            this.cipher.IV[14] = 0x2d;
            this.cipher.IV[15] = 0x62;
        }
    }

    internal class DateHash {
        public byte[] Hash;

        /// <summary>
        /// Only date.Date is serialized, so all times on one day give the same hash and hence the
        /// same cipher key.
        /// </summary>
        public DateHash(DateTime date) {
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, date.Date);
            this.Hash = new MD5CryptoServiceProvider().ComputeHash(stream.ToArray());
            char[] limit = new char[10]; limit[0] = '0';
            limit[1] = '1';
            limit[2] = '.';
            limit[3] = limit[0];
            limit[4] = '3';
            limit[5] = limit[2];
            limit[6] = '2';
            limit[7] = limit[3];
            limit[8] = limit[7];
            limit[9] = '5';
            // Throws when the date is later than a fixed limit parsed from the characters above
            // under the current culture.
            if (date > DateTime.Parse(new string(limit))) {
                throw new Exception();
            }
        }
    }

    internal class KeyWindow {
        private DateHash[] hashes = new DateHash[60];

        /// <summary>
        /// Index 0 is today and index 59 is 59 days ago. Today's DateHash is built here too, so
        /// this constructor throws once today is past the DateHash limit.
        /// </summary>
        public KeyWindow() {
            DateTime today = DateTime.Now.Date;
            int day;
            for (day = 0; day < 60; day++) {
                this.hashes[day] = new DateHash(today.AddDays((double)-day));
            }
        }

        public DateHash GetKeyAt(int index) {
            return this.hashes[index];
        }
    }
}
