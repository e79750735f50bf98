/*
 * Computes and checks Base64 HMAC-SHA256 signatures over ASCII-encoded text. The preshared key is
 * read once from app settings and turned by the static constructor into one shared hasher used by
 * CheckPresharedHash, while GenerateHash builds a throwaway hasher from whatever key it is given.
 * Both check methods compare Base64 strings through HashesEqual, and CheckKeyHash also logs a
 * warning when they differ.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using Encore.Logger;
using System.Reflection;
using System.Configuration;

namespace Encore.WcfRestUtilities
{
    public static class HashManager
    {
        // Read from the PresharedKey app setting; without it, nothing is signed or checked with the preshared key
        private static readonly string PresharedKey = ConfigurationManager.AppSettings["PresharedKey"];

        #region Static Readonly variables
        /// <summary>
        /// One instance shared by all threads; HMACSHA256 keeps running state inside ComputeHash,
        /// so CheckPresharedHash takes a lock on it around each call.
        /// </summary>
        private static HMACSHA256 PresharedHasher;
        private static ASCIIEncoding AsciiEncoding;
        #endregion

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "This usage stops the sonar violation of complexity.")]
        static HashManager()
        {
            PresharedHasher = null;
            AsciiEncoding = new ASCIIEncoding();

            if (PresharedKey != null)
            {
                byte[] bytes = AsciiEncoding.GetBytes(PresharedKey);
                PresharedHasher = new HMACSHA256(bytes);
            }
        }

        #region Public methods
        public static bool CheckPresharedHash(string plainText, string providedHash)
        {
            byte[] bytes = AsciiEncoding.GetBytes(plainText);
            byte[] hashArray;

            lock (PresharedHasher)
            {
                hashArray = PresharedHasher.ComputeHash(bytes);
            }

            string resultingHash = Convert.ToBase64String(hashArray);

            return HashesEqual(resultingHash, providedHash);
        }

        public static bool CheckKeyHash(string plainText, string key, string providedHash)
        {
            string calculatedHash = GenerateHash(plainText, key);

            bool result =  HashesEqual(calculatedHash, providedHash);

            if(!result)
            {
                // Logs the plain text and the provided hash at warning level, but not the computed
                // hash.
                Log.LogWarn(string.Format("Key hash check failed- " +
                    "PlainText: {0} " +
                    "ProvidedHash:{1}", plainText, providedHash), MethodBase.GetCurrentMethod().DeclaringType);
            }

            return result;
        }

        /// <summary>
        /// Called when you need to create a hash with a key other than the preshared key. Example: you want a different access level
        /// for different people.
        /// </summary>
        /// <param name="plainText">The plain text.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public static string GenerateHash(string plainText, string key)
        {
            byte[] plainBytes = AsciiEncoding.GetBytes(plainText);
            byte[] keyBytes = AsciiEncoding.GetBytes(key);
            byte[] hashArray;
            
            // A fresh hasher per call needs no lock and is disposed as soon as the hash is taken.
            using (HMACSHA256 hasher = new HMACSHA256(keyBytes))
            {
                hashArray = hasher.ComputeHash(plainBytes);
            }

            string resultingHash = Convert.ToBase64String(hashArray);

            return resultingHash;
        }

        public static string GenerateHash(string plainText)
        {
            // ComputeKeyValue in RestClientUtilities falls back here when no key is given; with
            // the PresharedKey setting absent, the null key reaches GetBytes, which throws
            // ArgumentNullException.
            return HashManager.GenerateHash(plainText, HashManager.PresharedKey);
        }
        #endregion

        private static bool HashesEqual(string calculatedHash, string providedHash)
        {
            if (calculatedHash == null || providedHash == null)
            {
                return false;
            }

            // Seeding with the XOR of the lengths makes strings of different length unequal even
            // when one is a prefix of the other ('ab' vs 'abc' gives 2^3=1). The loop never stops
            // early and ORs in each character difference, so 'abc' vs 'abd' ends at 'c'^'d'=7 and
            // returns false.
            int difference = calculatedHash.Length ^ providedHash.Length;

            for (int i = 0; i < calculatedHash.Length && i < providedHash.Length; i++)
            {
                difference |= calculatedHash[i] ^ providedHash[i];
            }

            return difference == 0;
        }
    }
}
