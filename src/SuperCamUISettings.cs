/*
 * Holds color arrays for curve groups and maps a group name plus spline index to a color.
 * GetSplineColor selects one array by an exact, case-sensitive group string and returns the entry
 * at that index. It falls back to white when the group is unknown, the array is unset or empty, or
 * the index is past the end.
 */
using UnityEngine;

// Stores color data.
public class SuperCamUISettings : MonoBehaviour {

	/// <summary>
	/// Each array is indexed by spline number and checked on its own, so the arrays need not share
	/// a length.
	/// </summary>
	public Color[] MoveColors;
	/// <summary>
	/// Read for the "Interest" group rather than a group named after the field.
	/// </summary>
	public Color[] LookColors;
	public Color[] RollColors;
	public Color[] FOVColors;
	public Color[] MoveBlendColors;
	public Color[] InterestBlendColors;
	public Color[] RollBlendColors;
	public Color[] FOVBlendColors;
	public Color[] PlayerBlendColors;
	public Color[] OpponentBlendColors;
	public Color[] PlayerMoveBlendColors;
	public Color[] OpponentMoveBlendColors;
	public Color[] StartMoveBlendColors;
	public Color[] StartInterestBlendColors;
	public Color[] StartFOVBlendColors;
	public Color[] StartRollBlendColors;
	/// <summary>
	/// These two are read for the "Add_Move" and "Add_Interest" groups, whose names lack the _Blend
	/// suffix.
	/// </summary>
	public Color[] AddMoveBlendColors;
	public Color[] AddInterestBlendColors;

	/// <summary>
	/// Example: with three MoveColors, GetSplineColor("Move", 1) returns MoveColors[1], while
	/// ("Move", 3) returns white because 3 is not below the length.
	/// </summary>
	public Color GetSplineColor(string group, int spline) {
		switch (group) {
			case "Move":
				// The null check comes first so Length is never read on a missing array.
				if (MoveColors == null || MoveColors.Length == 0 || MoveColors.Length <= spline) {
					return Color.white;
				}
				return MoveColors[spline];
			case "Interest":
				if (LookColors == null || LookColors.Length == 0 || LookColors.Length <= spline) {
					return Color.white;
				}
				return LookColors[spline];
			case "Roll":
				if (RollColors == null || RollColors.Length == 0 || RollColors.Length <= spline) {
					return Color.white;
				}
				return RollColors[spline];
			case "FOV":
				if (FOVColors == null || FOVColors.Length == 0 || FOVColors.Length <= spline) {
					return Color.white;
				}
				return FOVColors[spline];
			
			// The blend groups follow the same pattern, each group string selecting its own array.
			case "Move_Blend":
				if (MoveBlendColors == null || MoveBlendColors.Length == 0 || MoveBlendColors.Length <= spline) {
					return Color.white;
				}
				return MoveBlendColors[spline];
			case "Interest_Blend":
				if (InterestBlendColors == null || InterestBlendColors.Length == 0 || InterestBlendColors.Length <= spline) {
					return Color.white;
				}
				return InterestBlendColors[spline];
			case "Roll_Blend":
				if (RollBlendColors == null || RollBlendColors.Length == 0 || RollBlendColors.Length <= spline) {
					return Color.white;
				}
				return RollBlendColors[spline];
			case "FOV_Blend":
				if (FOVBlendColors == null || FOVBlendColors.Length == 0 || FOVBlendColors.Length <= spline) {
					return Color.white;
				}
				return FOVBlendColors[spline];
			case "Player_Blend":
				if (PlayerBlendColors == null || PlayerBlendColors.Length == 0 || PlayerBlendColors.Length <= spline) {
					return Color.white;
				}
				return PlayerBlendColors[spline];
			case "Opponent_Blend":
				if (OpponentBlendColors == null || OpponentBlendColors.Length == 0 || OpponentBlendColors.Length <= spline) {
					return Color.white;
				}
				return OpponentBlendColors[spline];
			case "Player_Move_Blend":
				if (PlayerMoveBlendColors == null || PlayerMoveBlendColors.Length == 0 || PlayerMoveBlendColors.Length <= spline) {
					return Color.white;
				}
				return PlayerMoveBlendColors[spline];
			case "Opponent_Move_Blend":
				if (OpponentMoveBlendColors == null || OpponentMoveBlendColors.Length == 0 || OpponentMoveBlendColors.Length <= spline) {
					return Color.white;
				}
				return OpponentMoveBlendColors[spline];
			case "Start_Move_Blend":
				if (StartMoveBlendColors == null || StartMoveBlendColors.Length == 0 || StartMoveBlendColors.Length <= spline) {
					return Color.white;
				}
				return StartMoveBlendColors[spline];
			case "Start_Interest_Blend":
				if (StartInterestBlendColors == null || StartInterestBlendColors.Length == 0 || StartInterestBlendColors.Length <= spline) {
					return Color.white;
				}
				return StartInterestBlendColors[spline];
			case "Start_FOV_Blend":
				if (StartFOVBlendColors == null || StartFOVBlendColors.Length == 0 || StartFOVBlendColors.Length <= spline) {
					return Color.white;
				}
				return StartFOVBlendColors[spline];
			case "Start_Roll_Blend":
				if (StartRollBlendColors == null || StartRollBlendColors.Length == 0 || StartRollBlendColors.Length <= spline) {
					return Color.white;
				}
				return StartRollBlendColors[spline];
			// Group names must match exactly, so "add_move" falls through to white.
			case "Add_Move":
				if (AddMoveBlendColors == null || AddMoveBlendColors.Length == 0 || AddMoveBlendColors.Length <= spline) {
					return Color.white;
				}
				return AddMoveBlendColors[spline];
			case "Add_Interest":
				if (AddInterestBlendColors == null || AddInterestBlendColors.Length == 0 || AddInterestBlendColors.Length <= spline) {
					return Color.white;
				}
				return AddInterestBlendColors[spline];
		}
		// Reached for any group string with no case, including null.
		return Color.white;
	}
}
