using System;

namespace BELNEZA.Simulation
{
	public static class AIMath {
		public const int RANGE_BUFFER_RADIUS = 100;

		/// <summary>
		/// Integer division using percision that keeps units in cm.
		/// </summary>
		public static int IntDivide(int a1, int a2) {
			// Gives a1/a2 scaled by 100, e.g. IntDivide(1, 4) is 25.
			return ((FInt)a1 * (FInt)RANGE_BUFFER_RADIUS / (FInt)a2).IntValue;
		}

		/// <summary>
		/// Integer multiply, where percent value is between 0 and 100.
		/// </summary>
		public static int IntPercent(int input, int percent) {
			// IntPercent(250, 40) is 100.
			return ((FInt)input * (FInt)percent / (FInt)RANGE_BUFFER_RADIUS).IntValue;
		}
		/// <summary>
		/// Integer multiply of a whole number and add original value. input*percent/100 + input
		/// </summary>
		public static int IntAddMult(int input, int percent) {
			// IntAddMult(200, 15) is 230.
			return ((FInt)input * (FInt)percent / (FInt)RANGE_BUFFER_RADIUS + (FInt)input).IntValue;
		}
		/// <summary>
		/// Integer multiply of a whole number and subtract from original value. input - input*percent/100
		/// </summary>
		public static int IntSubtractMult(int input, int percent) {
			// IntSubtractMult(200, 15) is 170.
			return ((FInt)input - (FInt)input * (FInt)percent / (FInt)RANGE_BUFFER_RADIUS).IntValue;
		}

		/// <summary>
		/// Clamp an integer between a range of numbers.
		/// </summary>
		public static Int32 Clamp(int value, Int32 min, Int32 max) {
			return value < min ? min : value > max ? max : value;
		}

		/// <summary>
		/// Clamp a fixed point value between a range of numbers.
		/// </summary>
		public static FInt Clamp(FInt value, FInt min, FInt max) {
			return value < min ? min : value > max ? max : value;
		}

		/// <summary>
		/// Get the value squared and divided by 4. (Diameter of a grid range is grid * 1000. *1000 is because we want to keep percision but don't have Floating point.)
		/// </summary>
		public static Int32 RangeToGridSquared(int range) {
			// range * 1000 is int maths before conversion. The result is the squared half
			// diameter: range 2 gives 1000 * 1000 = 1,000,000.
			FInt r = (FInt)(range * 1000);
			return (r * r / (FInt)4).IntValue;
		}

		/// <summary>
		/// Ticks start as the rounded straight-line flight time. When the target moves, they are
		/// shortened or lengthened by t, and the aim point is shifted along the motion by t +
		/// startTick ticks.
		/// </summary>
		public static void PredictProjectileTargetCoordinate(int sX, int sY, int tPx, int tPy, int tMx, int tMy, int startTick, int projectileSpeed, out int ticks, out int x, out int y) {
			x = tPx; y = tPy;

			int ydif = tPy - sY;
			int xdif = tPx - sX;
			// The squared sum is int arithmetic and only fits when both axis differences stay
			// below 32768.
			FInt fdist = FInt.Create(ydif * ydif + xdif * xdif, true);
			FInt distance = FPoint.Sqrt2(fdist);
			ticks = GetDistanceProjectileDelay(distance.IntValue, projectileSpeed);

			// With zero speed or no motion, the aim stays at the target's current position. Zero
			// speed also gives 0 ticks.
			if (projectileSpeed == 0) return;
			if(tMx == 0 && tMy == 0) return;

			double dTMx = tMx;
			double dTMy = tMy;

			double sx_diff = sX - tPx;
			double sy_diff = sY - tPy;

			int rc;
			// rc is +1 when the target's x motion points toward the source, -1 when away, and 0
			// when there is no x motion or no x offset. rc2 does the same for y.
			if (dTMx == 0) rc = 0;
			else if (sx_diff / dTMx > 0) rc = 1; // Sign of positive number is 1
			else if (sx_diff / dTMx < 0) rc = -1; // Sign of negative number is -1
			else rc = 0; // Sign of 0 is 0

			int rc2;
			if (dTMy == 0) rc2 = 0;
			else if (sy_diff / dTMy > 0) rc2 = 1; // Sign of positive number is 1
			else if (sy_diff / dTMy < 0) rc2 = -1; // Sign of negative number is -1
			else rc2 = 0; // Sign of 0 is 0

			int rc3 = rc + rc2;

			int mag = (int)Math.Sqrt(dTMx * dTMx + dTMy * dTMy);
			// Motion (30, 40) has mag 50, so speed 300 gives 6. A speed below mag gives 0, which
			// is logged and forced to 1.
			int tPerTile = projectileSpeed / mag;


			if (tPerTile == 0) {
				AIDebug.LogError("PredictProjectileTargetCoordinate DIVIDE BY ZERO: " + projectileSpeed + ", " + mag);
				tPerTile = 1;
			}

			int t = 0;
			int s = 1;
			// Opposite axis signs cancel, and then no correction is applied. rc3 > 0 shortens the
			// flight by t, any other non-zero value lengthens it.
			if (rc3 != 0) {
				t = ticks / tPerTile;
				if (rc3 > 0) s = -1;
			}

			ticks += t * s;

			x = (int)(tPx + dTMx * (t + startTick));
			y = (int)(tPy + dTMy * (t + startTick));
		}

		public static void GetKnockbackComponents(int sX, int sY, int tX, int tY, int force, out int x, out int y) {
			x = 0;
			y = 0;

			FInt rf = FInt.Create(force, true);
			FInt rx = FInt.Create(tX - sX, true);
			FInt ry = FInt.Create(tY - sY, true);

			FInt dist = rx * rx + ry * ry;
			// Coincident points give zero knockback instead of a divide by zero. An offset of (3,
			// 4) with force 10 gives about (6, 8).
			if (dist == FInt.ZeroF) return;
			dist = FPoint.Sqrt2(dist);
			FInt cx = (rx * rf) / (dist);
			FInt cy = (ry * rf) / (dist);
			x = cx.IntValue;
			y = cy.IntValue;
		}

		/// <summary>
		/// Converts miliseconds into whole ticks. Under 17 ms will be 0. Rounds up past half a tick.
		/// </summary>
		/// <param name="miliseconds"></param>
		/// <returns>whole ticks from miliseconds</returns>
		public static int MilisecondsToTicks(int miliseconds) {
			// A tick is 33 ms, and a remainder counts only past half a tick. 49 ms gives 1 tick
			// and 50 ms gives 2. 16 ms gives 0 and 17 ms gives 1.
			if (miliseconds == 0) return 0;
			int rem = miliseconds / AISystem.MILISECONDS_PER_TICK;
			int mil = miliseconds % AISystem.MILISECONDS_PER_TICK;
			return rem + ((mil * 2) > AISystem.MILISECONDS_PER_TICK ? 1 : 0);
		}

		public static int DistanceSquared(IntVector2 sourcePos, IntVector2 targetPos, IntVector2 targetSize) {
			int difX = Math.Abs(sourcePos.X - targetPos.X);
			difX = AIMath.Clamp(difX, 0, int.MaxValue);
			int difY = Math.Abs(sourcePos.Y - targetPos.Y);
			difY = AIMath.Clamp(difY, 0, int.MaxValue);
			// The sum is computed as an int, so both differences must stay below 32768.
			return difX * difX + difY * difY;
		}

		/// <summary>
		/// Returns the delay in ticks for a projectile to travel a squared distance with a specific speed.
		/// </summary>
		public static int GetDistanceSquaredProjectileDelay(int distanceSquared, int projectileSpeed) {
			if (projectileSpeed == 0) return 0;
			// The square root is truncated, then rounded like GetDistanceProjectileDelay: 10000 at
			// speed 30 gives 100 / 30 = 3.
			distanceSquared = (int)Math.Sqrt(distanceSquared);
			int rem = distanceSquared % projectileSpeed;
			int dist = distanceSquared / projectileSpeed;
			return dist + ((rem * 2) > projectileSpeed ? 1 : 0);
		}

		public static void GetProjectileRadiusIntersect(int sX, int sY, int tX, int tY, int targetDiameter, out int newX, out int newY) {
			// Diameter 2 gives 500. Measuring from the target toward the source gives the point on
			// the target's edge that faces the source.
			FInt targetRadius = (FInt)targetDiameter * (FInt)1000 / (FInt)2 / (FInt)2;
			GetPosFromSource(tX, tY, sX, sY, targetRadius.IntValue, out newX, out newY);
		}

		public static void GetPosFromSource(int sX, int sY, int tX, int tY, int distance, out int newX, out int newY) {
			int x1 = tX - sX;
			int y1 = tY - sY;
			FInt dist = FInt.Create(x1 * x1 + y1 * y1, true);
			dist.RawValue = System.Math.Abs(dist.RawValue);
			dist = FPoint.Sqrt2(dist);
			FInt distFromSource = FInt.Create(distance, true);

			FInt sourceX = FInt.Create(sX, true);
			FInt sourceY = FInt.Create(sY, true);

			FInt tgtX = FInt.Create(x1, true);
			FInt tgtY = FInt.Create(y1, true);

			FInt posX;
			FInt posY;
			// A zero length or a zero distance returns the start point unchanged.
			if (dist.RawValue != 0 && distFromSource.RawValue != 0) {
				posX.RawValue = sourceX.RawValue + ((tgtX * distFromSource) / dist).RawValue;
				posY.RawValue = sourceY.RawValue + ((tgtY * distFromSource) / dist).RawValue;
			}
			else {
				posX.RawValue = sourceX.RawValue;
				posY.RawValue = sourceY.RawValue;
			}

			newX = posX.IntValue;
			newY = posY.IntValue;
		}

		public static int GridDistance(int sX, int sY, int sD, int tX, int tY, int tD) {
			return GridDistance(sX - tX, sY - tY, sD, tD);
		}


		public static int GridDistance(int dX, int dY, int sD, int tD) {
			FInt dist;
			// The raw square is stored directly, so the root comes out in the same fixed-point
			// units as the inputs.
			dist.RawValue = AIMath.GridDistanceSq(dX, dY);
			dist = FPoint.Sqrt2(dist);
			// Subtracts a quarter of each diameter, times 1000. Diameters 4 and 8 remove 3000 from
			// the centre distance.
			FInt combinedRadius = ((FInt)tD / (FInt)2 / (FInt)2) + ((FInt)sD / (FInt)2 / (FInt)2);
			return dist.IntValue - (combinedRadius.IntValue * 1000);
		}

		/// <summary>
		/// Returns the squared distance as a raw fixed point value.
		/// </summary>
		public static long GridDistanceSq(int dX, int dY) {
			FInt x = FInt.Create(Math.Abs(dX), true);
			FInt y = FInt.Create(Math.Abs(dY), true);
			FInt distance;
			if(x == FInt.ZeroF && y == FInt.ZeroF) return 0;
			// With one axis zero, (x + y) squared equals the other axis squared, the same as x*x +
			// y*y.
			if(x == FInt.ZeroF || y == FInt.ZeroF) distance = (x + y) * (x + y);
			else distance = x * x + y * y;
			return distance.RawValue;
		}

		/// <summary>
		/// Returns the radius in grid units for a range diameter. A diameter of 0 gives half a grid block.
		/// </summary>
		public static Int32 RangeToGrid(int rangeDiameter) {
			FInt r;
			// Diameter 0 gives 250, and diameter 3 gives 1500.
			if (rangeDiameter == 0) r = (FInt)500 / (FInt)2;
			else r = (FInt)rangeDiameter * (FInt)1000 / (FInt)2;

			return r.IntValue;
		}

		/// <summary>
		/// Returns the delay in ticks for a projectile to travel with a specific speed.
		/// </summary>
		public static int GetDistanceProjectileDelay(int distance, int projectileSpeed) {
			if (projectileSpeed == 0) return 0;
			// Rounds to the nearest tick, and an exact half rounds down: 45 at speed 30 gives 1,
			// while 46 gives 2.
			int rem = distance % projectileSpeed;
			int dist = distance / projectileSpeed;
			return dist + ((rem * 2) > projectileSpeed ? 1 : 0);
		}
	}
}
