/*
 * Covers the license pieces: storing the registration name and key, verifying signed registration
 * keys, and counting trial days from a fresh or stored trial record.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using KeyProcessor;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Xunit;

namespace ESharper.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void ProtectedRegistrationUnprotectsToTheSameNameAndKey()
        {
            TestProfile.Fresh();
            // The key contains '+' and '=', so this also checks that Protect and Unprotect carry
            // those characters through unchanged.
            RegistrationInformation info = LicenseRegistration.Unprotect(LicenseRegistration.Protect(new RegistrationInformation("Ann Smith", "S0me+Key=")));

            Assert.Equal("Ann Smith", info.name);
            Assert.Equal("S0me+Key=", info.key);
        }

        [Fact]
        public void ProductKeyCheckRejectsEmptyAndMadeUpKeys()
        {
            // Each input fails differently: decoding to nothing, failing Base64 decoding, and 100
            // bytes that leave 36 for the message before the 64-byte signature, so the signature
            // check itself must reject it. All three must give the same message.
            foreach (string key in new[] { "", "not Base64", Convert.ToBase64String(new byte[100]) })
                Assert.Equal("Invalid registration key.", Assert.Throws<ApplicationException>(() => LicenseRegistration.Verify(key)).Message);
        }

        [Fact]
        public void KeySignedByTheKeyPairVerifiesUntilAByteChanges()
        {
            var generator = new ECKeyPairGenerator();
            // SecP256r1 is the same curve as NIST P-256, the curve PublicKey builds its point on.
            generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
            var point = ((ECPublicKeyParameters)pair.Public).Q;
            var publicKey = new PublicKey(point.AffineXCoord.ToBigInteger() + " " + point.AffineYCoord.ToBigInteger());
            byte[] message = Encoding.UTF8.GetBytes("Ann Smith");
            var ecdsa = new ECDsaSigner();
            ecdsa.Init(true, pair.Private);
            BigInteger[] signature = ecdsa.GenerateSignature(SHA256.Create().ComputeHash(message));
            // AsUnsignedByteArray pads r and s to 32 big-endian bytes each, giving the message
            // followed by the 64-byte signature that RegistrationKey splits off the end.
            byte[] key = message.Concat(BigIntegers.AsUnsignedByteArray(32, signature[0]))
                .Concat(BigIntegers.AsUnsignedByteArray(32, signature[1])).ToArray();

            RegistrationKey.Verify(Convert.ToBase64String(key), publicKey);
            // Flipping one bit of the message changes its SHA-256, so the unchanged signature no
            // longer verifies.
            key[0] ^= 1;
            Assert.Throws<ApplicationException>(() => RegistrationKey.Verify(Convert.ToBase64String(key), publicKey));
            // (1, 2) is not a point on P-256, so ValidatePoint throws while the key is being
            // built.
            Assert.ThrowsAny<Exception>(() => new PublicKey("1 2"));
        }

        [Fact]
        public void FreshProfileStartsA30DayTrial()
        {
            TestProfile.Fresh();
            var license = new LicenseManager();
            license.CheckRegistration();

            Assert.True(license.CanRun());
            // With no stored trial the full 30 days remain.
            Assert.Equal("Unregistered - 30 trial days left.", license.RegistrationStatus());
        }

        [Fact]
        public void StoredTrialCountsOnlyForThisVersion()
        {
            TestProfile.Fresh();
            Storage.SaveTrial(new TrialInfoSerializable { version = "1.8.0", firstRun = DateTime.Today.AddDays(-10) });
            var license = new LicenseManager();
            license.CheckRegistration();
            // The trial began 10 days ago under this version, so 30 - 10 = 20 days are left.
            Assert.Equal("Unregistered - 20 trial days left.", license.RegistrationStatus());

            // Forty days ago would be past the trial if counted; since it was stored under another
            // version, the trial starts again with 30 days.
            Storage.SaveTrial(new TrialInfoSerializable { version = "1.7.0", firstRun = DateTime.Today.AddDays(-40) });
            license = new LicenseManager();
            license.CheckRegistration();
            Assert.True(license.CanRun());
            Assert.Equal("Unregistered - 30 trial days left.", license.RegistrationStatus());
        }
    }
}
