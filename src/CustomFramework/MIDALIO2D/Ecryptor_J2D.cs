/*
 * Reversibly scrambles strings and text files by shifting each character's code by twice its
 * index: forward to encrypt, backward to decrypt. The file methods read every line, transform each
 * line separately, and write the results to the result path. Line count and breaks are kept, and
 * the index used for shifting restarts at zero on every line.
 */
namespace CustomFramework.MIDALIO2D
{
    using System.IO;
    using UnityEngine;

    public static class Ecryptor_J2D
    {
        private const int START_OFFSET = 2;

        public static void EncryptFile(string readPath, string resultPath)
        {
            EncryptDecryptFile(readPath, resultPath, 1);
        }

        public static void DecryptFile(string readPath, string resultPath)
        {
            EncryptDecryptFile(readPath, resultPath, -1);
        }

        /// <summary>
        /// Does nothing when readPath doesn't exist; otherwise File.WriteAllLines creates or
        /// overwrites resultPath.
        /// </summary>
        private static void EncryptDecryptFile(string readPath, string resultPath, int direction)
        {
            if (File.Exists(readPath))
            {
                string[] readText = File.ReadAllLines(readPath);
                string[] writeText = new string[readText.Length];
                for (int i = 0; i < readText.Length; i++)
                {
                    writeText[i] = EncryptDecrypt(readText[i], direction);
                }
                File.WriteAllLines(resultPath, writeText);
            }
        }

        public static string Encrypt(string s)
        {
            return EncryptDecrypt(s, 1);
        }

        public static string Decrypt(string s)
        {
            return EncryptDecrypt(s, -1);
        }

        /// <summary>
        /// dir is +1 to encrypt and -1 to decrypt, and character i moves by dir*2*i. For example,
        /// encrypting "ab" gives 'a'+0 and 'b'+2, which is "ad"; decrypting "ad" subtracts the same
        /// amounts and gets back "ab".
        /// </summary>
        private static string EncryptDecrypt(string s, int dir)
        {
            char[] arr = s.ToCharArray();
            char[] reOrdered = Reorder(arr);
            for (int i = 0; i < reOrdered.Length; i++)
            {
                // In an unchecked context the cast wraps a shifted value that leaves the char
                // range modulo 65536, and the opposite shift still undoes it.
                reOrdered[i] = (char)(arr[i] + (dir * (2 * i)));
            }

            return new string(reOrdered);
        }
        private static char[] Reorder(char[] arr)
        {
            int length = arr.Length;
            char[] result = new char[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = arr[length - i - 1];
            }
            return result;
        }

        public static void Test()
        {
            string[] tests = { "HalloWelt", "abcdefghijklmnopqrstuvwxyz", "01234567890", "?!#{}()", @"!""§$%&/()=?", "ABCDEFGHIJKLMNOPQRSTUVWXYZ" };
            string[] enc = new string[tests.Length];
            string[] dec = new string[tests.Length];
            for (int i = 0; i < tests.Length; i++)
            {
                enc[i] = Encrypt(tests[i]);
                dec[i] = Decrypt(enc[i]);
                char[] arr = tests[i].ToCharArray();
                char[] decArr = dec[i].ToCharArray();
            }
        }
    }
}
