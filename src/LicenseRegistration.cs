/*
 * Checks a registration key against a fixed public key and converts registration details to and
 * from an encrypted form for storage. Name and key are processed separately. Each string is
 * encoded as UTF-16, encrypted with Windows DPAPI in the current-user scope, and stored as Base64.
 * The stored values can therefore be decrypted only under the same Windows user.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ESharper
{
    class LicenseRegistration
    {
        public static void Verify(string registrationKey)
        {
            // The constant is two space-separated decimal numbers passed whole to the PublicKey
            // constructor; because Verify returns nothing, a rejected key can only be signalled by
            // an exception.
            const string motec =
                "66956586383741704705819160930965677269524591466814491226337655443490897286165" +
                " " +
                "46449830060045352213611022050263038535842043206659714479702569886536457677011";
            KeyProcessor.PublicKey publicKey = new KeyProcessor.PublicKey(motec);
            KeyProcessor.RegistrationKey.Verify(registrationKey, publicKey);
        }

        public static ProtectedRegistrationInformation Protect(RegistrationInformation info)
        {
            var protectedInfo = new ProtectedRegistrationInformation();
            protectedInfo.name = ProtectString(info.name);
            protectedInfo.key = ProtectString(info.key);
            return protectedInfo;
        }

        public static RegistrationInformation Unprotect(ProtectedRegistrationInformation info)
        {
            var unprotectedInfo = new RegistrationInformation(UnprotectString(info.name), UnprotectString(info.key));
            return unprotectedInfo;
        }

        /// <summary>
        /// No extra entropy is supplied (null), so decryption depends only on the user scope.
        /// </summary>
        private static string ProtectString(string s)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(s), null, DataProtectionScope.CurrentUser));
        }

        private static string UnprotectString(string s)
        {
            byte[] bytes = ProtectedData.Unprotect(Convert.FromBase64String(s), null, DataProtectionScope.CurrentUser);
            return Encoding.Unicode.GetString(bytes);
        }
    }
}
