using System;

namespace Org.BouncyCastle.Math.Field
{
	/**
	 * Interface for polynomials defining extension fields.
	 */
	public interface IPolynomial
	{
		int Degree { get; }
		/// <summary>
		/// Exponents with a nonzero coefficient; for x^4+x+1 these are 4, 1 and 0.
		/// </summary>
		int[] GetExponentsPresent();
	}
}
