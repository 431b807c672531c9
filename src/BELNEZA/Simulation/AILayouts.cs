/*
 * Turns a formation name and an anchor point into world positions. Each named layout is a list of
 * grid offsets; GetLayout picks one, rotates it through the origin when the slot maps to team 1,
 * then scales every offset by Spacing and adds the anchor. An unknown name gives only the anchor
 * itself.
 */
using System.Collections.Generic;

namespace BELNEZA.Simulation
{
	public static class AILayouts {
		private static Dictionary<string, int> layoutIndexes;
		/// <summary>
		/// World distance between neighbouring grid offsets; offset (3, -2) at anchor (1000, 500)
		/// becomes (1999, -166).
		/// </summary>
		private static int Spacing { get {
				return 333;
			} }
		


		/// <summary>
		/// slot matters only for choosing the team through AISystem.SlotToTeam; ids are matched
		/// exactly, including case.
		/// </summary>
		public static List<IntVector2> GetLayout(string id, int x, int y, int slot) {
			List<IntVector2> vectors;
			switch (id) {
				case "three_forward":
					vectors = GetThreeForward();
					break;
				case "line":
					vectors = GetLine();
					break;
				case "three":
					vectors = GetThree();
					break;
				case "three_backward":
					vectors = GetThreeBackward();
					break;
				case "two_forward":
					vectors = GetTwoForward();
					break;
				case "two":
					vectors = GetTwo();
					break;
				case "two_backward":
					vectors = GetTwoBackward();
					break;
				case "one_spawn":
					vectors = GetOneSpawn();
					break;
				case "two_spawn":
					vectors = GetTwoSpawn();
					break;
				case "three_spawn":
					vectors = GetThreeSpawn();
					break;
				case "four_forward":
					vectors = GetFourForward();
					break;
				case "four":
					vectors = GetFour();
					break;
				case "four_backward":
					vectors = GetFourBackward();
					break;
				case "five":
					vectors = GetFive();
					break;
				case "six":
					vectors = GetSix();
					break;
				case "triangle":
					vectors = GetTriangle();
					break;
				case "mummyhorde":
					vectors = GetHorde();
					break;
				default:
					// Returning here bypasses FlipLayout and ApplyLayout, so the single point is
					// the same for either team.
					return new List<IntVector2> { new IntVector2(x,y)};
			}
			// Flipping has to run on raw offsets before ApplyLayout; flipping afterwards would
			// negate world coordinates around (0, 0) rather than around the anchor.
			if (AISystem.SlotToTeam(slot) == 1) vectors = FlipLayout(vectors);
			vectors = ApplyLayout(x, y, vectors);

			return vectors;
		}

		/// <summary>
		/// Spawn layouts sit four grid steps out on Y, so after the flip team 1 gets them four
		/// steps the opposite way.
		/// </summary>
		static List<IntVector2> GetOneSpawn() {
			return new List<IntVector2>
			{
				new IntVector2(0, 4),
			};
		}

		static List<IntVector2> GetLine() {
			return new List<IntVector2>
			{
				new IntVector2(0, 1),
				new IntVector2(0, 2),
				new IntVector2(0, 3)
			};
		}

		static List<IntVector2> GetTwoSpawn() {
			return new List<IntVector2>
			{
				new IntVector2(2, 4),
				new IntVector2(-2, 4)
			};
		}

		static List<IntVector2> GetThreeSpawn() {
			return new List<IntVector2>
			{
				new IntVector2(0, 4),
				new IntVector2(3, 4),
				new IntVector2(-3, 4)
			};
		}

		static List<IntVector2> GetTwoForward() {
			return new List<IntVector2>
			{
				new IntVector2(2, 2),
				new IntVector2(-2, 2)
			};
		}

		static List<IntVector2> GetTwo() {
			return new List<IntVector2>
			{
				new IntVector2(2, 0),
				new IntVector2(-2, 0)
			};
		}

		static List<IntVector2> GetTwoBackward() {
			return new List<IntVector2>
			{
				new IntVector2(2, -2),
				new IntVector2(-2, -2)
			};
		}

		static List<IntVector2> GetThreeForward() {
			return new List<IntVector2>
			{
				new IntVector2(0, 2),
				new IntVector2(3, 2),
				new IntVector2(-3, 2)
			};
		}

		static List<IntVector2> GetThree() {
			return new List<IntVector2>
			{
				new IntVector2(0, 0),
				new IntVector2(3, 0),
				new IntVector2(-3, 0)
			};
		}

		static List<IntVector2> GetThreeBackward() {
			return new List<IntVector2>
			{
				new IntVector2(0, -2),
				new IntVector2(3, -2),
				new IntVector2(-3, -2)
			};
		}

		/// <summary>
		/// The forward, plain and backward variants keep the same X offsets and differ only by a Y
		/// shift of two grid steps.
		/// </summary>
		static List<IntVector2> GetFourForward() {
			return new List<IntVector2>
			{
				new IntVector2(2, 4),
				new IntVector2(-2, 4),

				new IntVector2(2, 0),
				new IntVector2(-2, 0)
			};
		}

		static List<IntVector2> GetFour() {
			return new List<IntVector2>
			{
				new IntVector2(2, 2),
				new IntVector2(-2, 2),

				new IntVector2(2, -2),
				new IntVector2(-2, -2)
			};
		}

		static List<IntVector2> GetFourBackward() {
			return new List<IntVector2>
			{
				new IntVector2(2, 0),
				new IntVector2(-2, 0),

				new IntVector2(2, -4),
				new IntVector2(-2, -4)
			};
		}

		/// <summary>
		/// A centre unit plus four diagonal units, three steps out on both axes.
		/// </summary>
		static List<IntVector2> GetFive() {
			return new List<IntVector2>
			{
				new IntVector2(0, 0),
				new IntVector2(3, 3),
				new IntVector2(-3, 3),
				new IntVector2(3, -3),
				new IntVector2(-3, -3)
			};
		}

		static List<IntVector2> GetSix() {
			return new List<IntVector2>
			{
				new IntVector2(0, 3),
				new IntVector2(0, -3),
				new IntVector2(3, 1),
				new IntVector2(3, -1),
				new IntVector2(-3, 1),
				new IntVector2(-3, -1)
			};
		}

		static List<IntVector2> GetTriangle() {
			return new List<IntVector2>
			{
				new IntVector2(0, 2),
				new IntVector2(2, -1),
				new IntVector2(-2, -1)
			};
		}

		/// <summary>
		/// Sixteen offsets, symmetric in X, reaching eight steps sideways and four steps either way
		/// on Y.
		/// </summary>
		static List<IntVector2> GetHorde() {
			return new List<IntVector2>
			{
				new IntVector2(0, 2),
				new IntVector2(0, -2),
				new IntVector2(2, 0),
				new IntVector2(-2, 0),

				new IntVector2(2, 4),
				new IntVector2(-2, 4),
				new IntVector2(2, -4),
				new IntVector2(-2, -4),

				new IntVector2(4, 2),
				new IntVector2(-4, 2),
				new IntVector2(4, -2),
				new IntVector2(-4, -2),

				new IntVector2(6, 0),
				new IntVector2(-6, 0),
				new IntVector2(8, 0),
				new IntVector2(-8, 0),
			};
		}

		/// <summary>
		/// Negates both components, a half turn about the origin rather than a mirror on one axis;
		/// (3, -2) becomes (-3, 2). A new list is built and the input is left as it was.
		/// </summary>
		public static List<IntVector2> FlipLayout(List<IntVector2> vectors) {
			List<IntVector2> flippedVector = new List<IntVector2>();
			for(int i = 0; i < vectors.Count; i++) {
				flippedVector.Add(new IntVector2(-vectors[i].X, -vectors[i].Y));
			}
			return flippedVector;
		}

		/// <summary>
		/// Returns a new list in the same order as the offsets, each one multiplied by Spacing and
		/// shifted by the anchor, using integer arithmetic only.
		/// </summary>
		public static List<IntVector2> ApplyLayout(int x, int y, List<IntVector2> vectors) {
			List<IntVector2> newVectors = new List<IntVector2>();
			for (int i = 0; i < vectors.Count; i++) {
				newVectors.Add(new IntVector2(x + vectors[i].X * Spacing, y + vectors[i].Y * Spacing));
			}
			return newVectors;
		}

	}
}
