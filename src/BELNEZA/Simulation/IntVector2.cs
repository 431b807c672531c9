/*
 * Holds a pair of integers as a value type that can be scaled by an integer, compared component by
 * component, hashed and printed as "[X, Y]".
 */
using System;

namespace BELNEZA.Simulation
{
    /// <summary>
    /// A 2D integer vector for grid cells and world positions in the simulation.
    /// </summary>
    [Serializable]
    public struct IntVector2
    {
        public int X;
        public int Y;

        public IntVector2(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static IntVector2 operator *(IntVector2 a, int b)
        {
            return new IntVector2(a.X * b, a.Y * b);
        }

        public static bool operator ==(IntVector2 a, IntVector2 b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(IntVector2 a, IntVector2 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Unboxes and reuses ==, so Equals and the operators agree; an object of any other
            // type gives false.
            return obj is IntVector2 && this == (IntVector2)obj;
        }

        public override int GetHashCode()
        {
            // Equal vectors hash alike, but distinct ones can collide: [1, 2] and [0, 33] both
            // give 33, and equality then tells them apart.
            return X * 31 + Y;
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1}]", X, Y);
        }
    }
}
