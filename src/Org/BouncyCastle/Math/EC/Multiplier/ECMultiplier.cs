using System;

namespace Org.BouncyCastle.Math.EC.Multiplier
{
	/// <summary>
	/// Implementations pick the algorithm, but every one must return the same point for the same p
	/// and k.
	/// </summary>
	public interface ECMultiplier
	{
		/// <summary>
		/// Multiplies the <code>ECPoint p</code> by <code>k</code>, i.e.
		/// <code>p</code> is added <code>k</code> times to itself.
		/// </summary>
		/// <param name="p">The <code>ECPoint</code> to be multiplied.</param>
		/// <param name="k">The factor by which <code>p</code> is multiplied.</param>
		/// <returns><code>p</code> multiplied by <code>k</code>.</returns>
		ECPoint Multiply(ECPoint p, BigInteger k);            
	}
}
