/*
 * A two-component vector over the FInt fixed-point type, with value equality, hashing through
 * AISystem.AIHashCode, length, distance, dot product, normalization and component-wise arithmetic.
 * Static helpers take vectors by value and return new ones; Normalize is the only member that
 * changes a vector in place.
 */
using System;


namespace BELNEZA.Simulation {
    public struct FIntVector2 {

        public FInt X;
        public FInt Y;

        public FIntVector2(int x, int y) {
            X = FInt.Create (x, true);
            Y = FInt.Create (y, true);
        }

        public FIntVector2(FInt x, FInt y) {
            X = x;
            Y = y;
        }

        public override bool Equals(System.Object obj) {
            // Requires an exact type match and compares components with FInt's ==.
            if (obj == null || obj.GetType () != this.GetType ()) {
                return false;
            }

            FIntVector2 v = (FIntVector2)obj;
            return (X == v.X) && (Y == v.Y);
        }

        public override int GetHashCode() {
            // XOR of the two hashes gives (a, b) and (b, a) the same hash; Equals still tells them
            // apart.
            return AISystem.AIHashCode (X) ^ AISystem.AIHashCode (Y);
        }

        public override string ToString() {
            return string.Format ("[{0}, {1}]", X, Y);
        }

        #region Static Methods
        public static FInt LengthSquared(FIntVector2 a) {
            return (a.X * a.X) + (a.Y * a.Y);
        }

        /// <summary>
        /// Square root through FPoint.Sqrt2 of X*X + Y*Y. Compare LengthSquared instead when the
        /// root isn't needed.
        /// </summary>
        public static FInt Length(FIntVector2 a) {
            return FPoint.Sqrt2 (LengthSquared(a));
        }

        /// <summary>
        /// Delta and Dist both measure from a to b, that is b minus a.
        /// </summary>
        public static FIntVector2 Delta(FIntVector2 a, FIntVector2 b) {
            FInt x = b.X - a.X;
            FInt y = b.Y - a.Y;
            return new FIntVector2 (x, y);
        }

        public static FInt Dist(FIntVector2 a, FIntVector2 b) {
            FIntVector2 delta = new FIntVector2 (b.X - a.X, b.Y - a.Y);

            return Length (delta);
        }

        public static FInt Dot(FIntVector2 a, FIntVector2 b) {
            FInt ret = (a.X * b.X) + (a.Y * b.Y);
            return ret;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Changes this vector in place, for example (3, 4) with length 5 becomes (0.6, 0.8). A
        /// zero-length vector is left as it is instead of being divided by zero. On a struct copy,
        /// such as one returned from a property, the change is lost.
        /// </summary>
        public void Normalize() {
            FInt l = FIntVector2.Length (this);
            if (l != FInt.ZeroF) {
                X = X / l;
                Y = Y / l;
            }
        }
        #endregion

        #region operators

        /// <summary>
        /// The scalar operators accept the FInt only on the right.
        /// </summary>
        public static FIntVector2 operator*(FIntVector2 a, FInt b) {
            return new FIntVector2 (a.X * b, a.Y * b);
        }

        public static FIntVector2 operator/(FIntVector2 a, FInt b) {
            return new FIntVector2 (a.X / b, a.Y / b);
        }

        public static FIntVector2 operator+(FIntVector2 a, FIntVector2 b) {
            return new FIntVector2 (a.X + b.X, a.Y + b.Y);
        }

        public static FIntVector2 operator-(FIntVector2 a, FIntVector2 b) {
            return new FIntVector2 (a.X - b.X, a.Y - b.Y);
        }



        #endregion
    }
}
