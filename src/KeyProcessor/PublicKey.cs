/*
 * The public key of the registration keys' signatures: a point on NIST P-256, given as its X and Y
 * in decimal, separated by a space. A string that is not a point on the curve throws.
 */
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;

namespace KeyProcessor {
	public class PublicKey {
		internal readonly ECPublicKeyParameters parameters;

		public PublicKey(string xy) {
			string[] parts = xy.Split(' ');
			var curve = NistNamedCurves.GetByName("P-256");
			var point = curve.Curve.ValidatePoint(new BigInteger(parts[0]), new BigInteger(parts[1]));
			parameters = new ECPublicKeyParameters(point, new ECDomainParameters(curve));
		}
	}
}
