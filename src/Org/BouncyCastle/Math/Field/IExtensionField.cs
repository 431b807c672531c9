using System;

namespace Org.BouncyCastle.Math.Field
{
	/**
	 * Interface for extension fields.
	 */
	public interface IExtensionField
		: IFiniteField
	{
		IFiniteField Subfield { get; }
		/// <summary>
		/// Degree over Subfield; for GF(2^m) over GF(2) it is m.
		/// </summary>
		int Degree { get; }
	}
}
