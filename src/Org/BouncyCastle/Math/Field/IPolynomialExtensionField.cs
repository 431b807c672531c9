using System;

namespace Org.BouncyCastle.Math.Field
{
	/**
		 * Interface for extension fields over GF(2).
		 * 
		 * Used for computations in algorithm 11.3.4 in IEEE P1363 D10.
		 */
	public interface IPolynomialExtensionField
		: IExtensionField
	{
		/// <summary>
		/// Irreducible polynomial over GF(2) whose residues form this field's elements.
		/// </summary>
		IPolynomial MinimalPolynomial { get; }
	}
}
