/*
 * Verifies a registration key: Base64 text of a message followed by its ECDSA signature over the
 * message's SHA-256, as r and s of 32 bytes each, big-endian. A key that does not verify against the
 * public key throws "Invalid registration key."
 */
using System;
using Org.BouncyCastle.Security;

namespace KeyProcessor {
	public static class RegistrationKey {
		const int SignatureLength = 64;

		public static void Verify(string key, PublicKey publicKey) {
			if (!IsSigned(key, publicKey))
				throw new ApplicationException("Invalid registration key.");
		}

		static bool IsSigned(string key, PublicKey publicKey) {
			byte[] bytes;
			try {
				bytes = Convert.FromBase64String(key);
			} catch (FormatException) {
				return false;
			}
			int messageLength = bytes.Length - SignatureLength;
			if (messageLength <= 0)
				return false;

			var signature = new byte[SignatureLength];
			Array.Copy(bytes, messageLength, signature, 0, SignatureLength);
			var signer = SignerUtilities.GetSigner("SHA-256withPLAIN-ECDSA");
			signer.Init(false, publicKey.parameters);
			signer.BlockUpdate(bytes, 0, messageLength);
			return signer.VerifySignature(signature);
		}
	}
}
