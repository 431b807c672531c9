/*
 * Endomorphism that also splits a scalar into parts for GLV-style multiplication.
 */
using System;

namespace Org.BouncyCastle.Math.EC.Endo
{
	public interface GlvEndomorphism : ECEndomorphism
	{
		BigInteger[] DecomposeScalar(BigInteger k);
	}
}
