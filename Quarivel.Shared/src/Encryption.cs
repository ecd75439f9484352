/*
 * Computes a SHA-1 digest of a file or stream as uppercase hex with no separators; the path
 * overload opens the file read-only and hands the stream to the other overload.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Quarivel.Shared
{
    static class Encryption
    {
        public static string CalculateSHA1(string filePath)
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                return CalculateSHA1(stream);
            }
        }

        public static string CalculateSHA1(Stream stream)
        {
            using (SHA1 sha = SHA1.Create())
            {
                // BitConverter gives pairs such as 0A-1B; removing the dashes leaves 40 hex
                // characters for the 20-byte hash.
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
