/*
 * Hashes a file or a stream with SHA-1 into an uppercase hex string.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Quarivel.Shared
{
    internal static class Encryption
    {
        public static string CalculateSHA1(string filePath)
        {
            using (var fileStream = File.OpenRead(filePath))
            {
                return CalculateSHA1(fileStream);
            }
        }

        public static string CalculateSHA1(Stream stream)
        {
            using (var mySha1 = SHA1.Create())
            {
                // BitConverter turns the bytes 0xAB,0x01 into "AB-01", and removing the dashes
                // gives "AB01"; the stream is read from its current position.
                return BitConverter.ToString(mySha1.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
