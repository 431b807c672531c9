using System;

namespace Org.BouncyCastle.Math.Field
{
	/**
	 * Interface for finite fields.
	 */
	public interface IFiniteField
	{
		BigInteger Characteristic { get; }
		/// <summary>
		/// Characteristic is the prime p; Dimension is the degree over GF(p).
		/// </summary>
		int Dimension { get; }
	}
}
