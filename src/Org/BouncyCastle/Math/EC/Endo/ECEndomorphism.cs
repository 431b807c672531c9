/*
 * Curve endomorphism: its point map, and whether that map is cheap to apply.
 */
using System;

using Org.BouncyCastle.Math.EC;

namespace Org.BouncyCastle.Math.EC.Endo
{
	public interface ECEndomorphism
	{            
		ECPointMap PointMap { get; }
		bool HasEfficientPointMap { get; }
	}
}
