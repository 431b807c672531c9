/*
 * Maps one elliptic-curve point to another through a single Map call.
 */
using System;

namespace Org.BouncyCastle.Math.EC
{
	public interface ECPointMap
	{
		ECPoint Map(ECPoint p);
	}
}
