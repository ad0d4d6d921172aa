using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Galmeria.Genesis.SoftwareUpdater.Common.SignVerification
{
    /// <summary>
    /// Class used to help in comparing a byte[] to another byte[]
    /// </summary>
    static internal class SignHelper
    {
        /// <summary>
        /// Compares 2 arrays of bytes. Returns true if both are null, or if both have the same size and the same content; otherwise false.
        /// </summary>
        /// <param name="a1">First array</param>
        /// <param name="a2">Second array</param>
        /// <returns>True if those arrays are equals</returns>
        public static bool CompareBytesArray(byte[] a1, byte[] a2)
        {


            // Null equals only null; arrays of different length are never equal.
            bool item = false;
            if (a1 == null || a2 == null)
            {
                item = (a1 == a2);
            }
            else if (a1.Length == a2.Length)
            {
                int i = 0;
                // Stops at the first differing byte, so the time taken depends on where the arrays
                // differ.
                while (i < a1.Length && a1[i] == a2[i])
                {
                    i++;
                }

                if (i == a1.Length)
                    item = true;
            }
            return item;
        }
    }

    /// <summary>
    /// Singleton class that allows sign verification of data (file or byte[])
    /// Note : RSACryptoServiceProvider class has been used
    /// Terminology:
    /// Data - The original data to create the signatures.
    /// Hash - The computed hashcode, normally computed from the data. After computing, it can be an important validator for the data.
    /// Signature - The encrypted hash code.
    /// </summary>
    public class SignVerifier
    {
        static SignVerifier instance;

        public static SignVerifier Instance
        {
            get
            {
                // Double-checked lock: the outer check skips locking after creation, the inner one
                // stops two threads both constructing.
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new SignVerifier();
                        }
                    }
                }
                return instance;
            }
        }

        RSACryptoServiceProvider rsaProvider;

        /// <summary>
        /// Loads the public key
        /// </summary>
        private SignVerifier()
        {
            byte[] publicKeyBlob;
            // The embedded public key must exist; a missing resource gives a null stream and the
            // constructor throws, so Instance fails on every call until it can load.
            using (var stream = typeof(SignVerifier).Assembly.GetManifestResourceStream("Galmeria.Genesis.SoftwareUpdater.Common.Public1.key"))
            using (var reader = new BinaryReader(stream))
            {
                publicKeyBlob = reader.ReadBytes((int)stream.Length);

            }

            rsaProvider = new RSACryptoServiceProvider();
            // Only the public key is imported, so this instance can verify but not sign.
            rsaProvider.ImportCspBlob(publicKeyBlob);
        }

        static object lockObject = new object();

        /// <summary>
        /// Verify the signature of a file 
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="signature">The signature that has been calculated using the RSACryptoServiceProvider class</param>
        /// <param name="algorithmName">The name of the cryptographic hash algorithm that has been used to create the signature</param>
        /// <returns>True if the file is verified successfully</returns>
        public bool VerifyFileSignature(string filePath, byte[] signature, string algorithmName)
        {
            // FileShare.ReadWrite lets the file be verified while another process still has it
            // open for writing.
            using (FileStream fin = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var provider = HashAlgorithm.Create(algorithmName))
                {
                    byte[] hash = provider.ComputeHash(fin);

                    return VerifyHashSignature(hash, signature, algorithmName);
                    
                }
                
                
        }

        /// <summary>
        /// Verify the signature of a byte[]
        /// </summary>
        /// <param name="data">The data used to create the signature</param>
        /// <param name="signature">The signature that has been calculated using the RSACryptoServiceProvider class</param>
        /// <param name="algorithmName">The name of the cryptographic hash algorithm that has been used to create the signature</param>
        /// <returns>True if the byte[] is verified successfully</returns>
        public bool VerifyHashSignature(byte[] data, byte[] signature, string algorithmName)
        {
            // VerifyHash needs the algorithm OID; the hash in data must have been computed with
            // the same algorithm named here.
            var oid = CryptoConfig.MapNameToOID(algorithmName);
            return rsaProvider.VerifyHash(data, oid, signature);
        }

        /// <summary>
        /// Verify the signature of a byte[]. Note that it will compute the hashcode of the data first with the given algorithm.
        /// </summary>
        /// <param name="data">The data used to create the signature</param>
        /// <param name="signature">The signature that has been calculated using the RSACryptoServiceProvider class</param>
        /// <param name="algorithmName">The name of the cryptographic hash algorithm that has been used to create the signature</param>
        /// <returns>True if the byte[] is verified successfully</returns>
        public bool VerifyDataSignature(byte[] data, byte[] signature, string algorithmName)
        {
            // Hashes the raw data with the named algorithm before checking, unlike
            // VerifyHashSignature which expects a ready hash.
            using (var provider = HashAlgorithm.Create(algorithmName))
            {
                return rsaProvider.VerifyData(data, provider, signature);
            }
        }
    }

}
