using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class BezierSpline {
	public enum PointMode {
		Auto,
		Free,
		Flat,
		Broken,
		Linear,
		Constant,
		Mixed,
	}

	public static Color[] ModeColors = new []{
		Color.white,
		Color.yellow,
		Color.cyan,
		Color.green,
		Color.magenta,
		Color.black,
		new Color(0.68f, 0.3f, 0.57f), // purple
	};

	public Color SplineColor = Color.white;
	public Vector3[] Points;
	public PointMode[] Modes;
	public bool LockTangentsToMinDistance = false;
	public AnimationCurve Curve = null;
	public string SplineName = null;

	/// <summary>
	/// A list of arc time length maps used to translate constant time (a -> b -> c)
	/// to natural time units (b.1 -> b.2 -> b.3 -> c)
	/// </summary>
	[SerializeField]
	List<BezierUtility.ArcTimeLength> _arcTimeLengthMap = new List<BezierUtility.ArcTimeLength>();

	[SerializeField]
	Bounds _splineBounds;

	const float MAX_TANGENT_DIST = 1f;
	const float MIN_TANGENT_DIST = 0f;
	const float DEFAULT_TANGENT_DIST = 0.1f;

	bool _initialized;

	/// <summary>
	/// The runtime bounds of the spline, updated from UpdateSplineBounds
	/// </summary>
	public Bounds SplineBounds {
		get {
			return _splineBounds;
		}

	}

	/// <summary>
	/// Has the spline been initialized?
	/// </summary>
	public bool Initialized {
		get {
			return _initialized;
		}
	}

	/// <summary>
	/// Number of beziers curves in the spline
	/// </summary>
	public int CurveCount {
		get {
			// With n keys there are 3n-2 points, so (Length-1)/3 gives n-1 segments; a lone key
			// gives 0.
			return (Points.Length - 1) / 3;
		}
	}

	/// <summary>
	/// Number of control points, key frames + tangents
	/// </summary>
	public int ControlPointCount {
		get {
			return Points.Length;
		}
	}

	/// <summary>
	/// Number of keys
	/// </summary>
	public int KeyCount {
		get {
			// Inverse of 3n-2: for 7 points, (7+2)/3 = 3 keys. An empty array is treated
			// separately so that it returns 0 instead of (0+2)/3.
			return (Points.Length > 0) ? ((Points.Length + 2) / 3) : 0;
		}
	}

	/// <summary>
	/// Initialize this instance 
	/// </summary>
	/// <param name="name">Name of the spline</param>
	public void Initialize(string name) {
		SplineName = name;
		_initialized = true;

		Reset();
	}

	/// <summary>
	/// Gets the control point points relative to the transform root (local)
	/// </summary>
	/// <returns>The curve point.</returns>
	/// <param name="index">Index.</param>
	public Vector3 GetControlPoint(int index) {
		if (index < 0 || index >= Points.Length)
			return Vector3.zero;
		return Points[index];
	}
	
	/// <summary>
	/// Sets the control point relative to the transform root (local)
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="point">Point.</param>
	public void SetControlPoint(int index, Vector3 point) {
		// The delta is taken before the assignment so that a moved key can carry its two tangents
		// by the same offset.
		Vector3 delta = point - Points [index];
		EnforceAdjacentTangentMove (index, delta);
		Points[index] = point;
		
		// Moving a key changes the segment lengths its neighbours depend on, so every key's mode
		// is reapplied, not just this one.
		if (index % 3 == 0) {
			for (int i = 0; i < Points.Length; i++) {
				if (i % 3 == 0) {
					EnforceMode(i);
				}
			}
		} else {
			EnforceMode(index);
		}

		UpdateAll();
	}

	/// <summary>
	/// Enforces spline key/tangent rules.
	/// -left tangent is always less than right tangent
	/// -left key/tangent max distance is time.x - tangent max distance
	/// -right key/tangent max distance is time.x + tangent max distance
	/// </summary>
	public void SpaceOutTangentsFromKey(int key) {
		
		// The condition key-1 > 0 skips the left tangent when key is 1, because index 0 is a key,
		// not a tangent.
		if (key - 1 > 0 && key - 1 < Points.Length) {
			float x = this.GetDefaultLeftTangentDist(Points[key], Points[key - 1]);
			Points[key - 1] = new Vector3(x, Points[key].y);
		}
		
		if (key + 1 > 0 && key + 1 < Points.Length) {
			float x = this.GetDefaultRightTangentDist(Points[key], Points[key + 1]);
			Points[key + 1] = new Vector3(x, Points[key].y);
		}

		this.EnforceTangentDistances();
	}

	/// <summary>
	/// Gets the control point mode.
	/// </summary>
	/// <returns>The control point mode.</returns>
	/// <param name="index">Index.</param>
	public PointMode GetControlPointMode(int index) {
		if (index < 0 || index >= Modes.Length) {
			return PointMode.Free;
		}

		return Modes[index];
	}

	/// <summary>
	/// Sets the mode of a given control point and updates
	/// the mode of its tangents
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="mode">Mode.</param>
	public void SetPointMode(int index, PointMode mode) {
		if (index < 0 || index >= Modes.Length) {
			return;
		}

		// Broken is never stored on a key. The key becomes Mixed and its tangents become Free, so
		// each side can then be handled on its own.
		Modes[index] = (mode == PointMode.Broken ? PointMode.Mixed : mode);

		if (index % 3 == 0) {
			if (index - 1 >= 0)
				Modes[index - 1] = (mode == PointMode.Broken ? PointMode.Free : mode);

			// The bound is Length-1 rather than Length, so the right tangent of the second-to-last
			// point is left unchanged.
			if (index + 1 < Modes.Length - 1)
				Modes[index + 1] = (mode == PointMode.Broken ? PointMode.Free : mode);
		} else if ((index - 1) % 3 == 0) {
			// Setting a tangent's mode by itself marks its owning key as Mixed, so that
			// EnforceMode dispatches on the tangent's own mode.
			Modes[index - 1] = PointMode.Mixed;
		} else if ((index + 1) % 3 == 0) {
			Modes[index + 1] = PointMode.Mixed;
		}

		EnforceMode(index);
		UpdateAll();
	}

	/// <summary>
	/// Removes a ket and its component tangents policing out the points
	/// and updating the modes
	/// </summary>
	/// <param name="index">Index.</param>
	public void RemoveKey(int index) {
		if (index % 3 != 0) {
			return;
		}
		
		// With zero or one key there are no tangents to shift around, so the arrays are cleared
		// outright.
		if (CurveCount == 0) {
			Points = new Vector3[0];
			Modes  = new PointMode[0];
			UpdateAll();
			return;
		}

		// ShiftPointsLeft overwrites the removed key and its tangents with the entries after them,
		// and the resize then drops the three stale entries at the end.
		this.ShiftPointsLeft(index);
		Array.Resize<Vector3>(ref Points, this.Points.Length - 3);
		Array.Resize<PointMode>(ref Modes, this.Modes.Length - 3);
		
		// EnforceMode ignores out-of-range indices, so looping up to ControlPointCount and
		// multiplying by 3 only reaches the real keys.
		for (int i=0; i<ControlPointCount; i++) {
			EnforceMode(i * 3);
		}

		UpdateAll();
	}

	/// <summary>
	/// Returns true is the control point has a mode that equals the specified
	/// mode. 
	/// </summary>
	/// <returns><c>true</c>, if mode was ised, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	/// <param name="mode">Mode.</param>
	public bool IsMode(int key, PointMode mode) {
		
		if (key < 0 || key >= Modes.Length) {
			return false;
		}

		return this.Modes[key] == mode;
	}

	/// <summary>
	/// Determines whether or not a key can be added at the given time
	/// </summary>
	/// <returns><c>true</c> if this instance is key available the specified t; otherwise, <c>false</c>.</returns>
	/// <param name="t">T.</param>
	public bool IsKeyAvailable(float t) {
		for (int i = 0; i < ControlPointCount; i++) {
			
			if (i % 3 != 0) {
				continue;
			}
			
			float left = Mathf.Abs(t - Points[i].x);
			
			// The comparison against float.Epsilon is effectively exact equality, so this depends
			// on times being snapped to frames.
			if (left < float.Epsilon) {
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Gets the index of the key at given time
	/// </summary>
	/// <returns>The index of key from time.</returns>
	/// <param name="t">T.</param>
	public int GetIndexOfKeyFromTime(float t) {
		for (int i = 0; i < ControlPointCount; i++) {
			
			if (i % 3 != 0) {
				continue;
			}
			
			float left = Mathf.Abs(t - Points[i].x);
			
			if (left < float.Epsilon) {
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Adds a key to the spline.
	/// </summary>
	/// <param name="point">Adds a key at point.</param>
	/// <param name="snapToFrame">Snaps this key to the closest unit frame.</param>
	/// <param name="overwritePrevious">Should overwrite previous key if one exists at the point.</param>
	public void AddKey(Vector3 point, bool snapToFrame = true, bool overwritePrevious = true) {
		if (point.x < 0f) {
			Debug.LogWarning("Cannot add keys below a time of 0!");
			return;
		}
		
		if (snapToFrame) {
			point = BezierUtility.SnapToFrame(point);
		}
		
		// if key already exists
		int keyIndexAtPoint = GetIndexOfKeyFromTime(point.x);
		if (keyIndexAtPoint != -1) {
			
			if (overwritePrevious) {
				Points[keyIndexAtPoint] = point;
			} else {
				Debug.LogWarning("Cannot place a ket on top of another key!");
			}
			
			EnforceModesAll();
			UpdateAll();
			return;
		}

		// The first key has no neighbours and so gets no tangents. The single-entry Modes array
		// also makes EnforceMode return early.
		if (Points.Length == 0) {
			Points = new Vector3[1];
			Points[0] = point;
			Modes = new PointMode[1];
			EnforceModesAll();
			UpdateAll();
			return;
		}

		// Find 2 closest keys, these will be our neighboors
		int left = -1;
		// The left side looks for the largest key time below point.x and the right side for the
		// smallest above it. A key that ties with point.x was already handled above.
		float leftDist = float.MinValue;
		int right = -1;
		float rightDist = float.MaxValue;

		for (int i=0; i<Points.Length; i++) {
			
			if (i % 3 != 0) {
				continue;
			}
			
			Vector3 key = GetControlPoint(i);

			// determine if key is left of point
			if (key.x > leftDist && key.x < point.x) {
				leftDist = key.x;
				left = i;
			}

			// determine if key is right of point
			if (key.x < rightDist && key.x > point.x) {
				rightDist = key.x;
				right = i;
			}
		}
		
		// Growing by 3 adds one key and two tangents, which keeps the length at 3n-2.
		Array.Resize<Vector3>(ref Points, Points.Length + 3);
		Array.Resize<PointMode>(ref Modes, Modes.Length + 3);

		// Found a left and right key
		if (left > -1 && right > -1) {
			// This shifts everything from the right key's left tangent onward up by 3, which frees
			// slots right-1..right+1 for the new left tangent, key and right tangent. The old
			// right key now sits at right+3.
			this.ShiftPointsRight(right - 1);

			float lt = this.GetDefaultLeftTangentDist(point, Points[left]);
			// Each new tangent sits 10% of the distance to the neighbour key away, and at least
			// DEFAULT_TANGENT_DIST away. For a neighbour 4 units away, that is 0.4.
			float rt = GetDefaultRightTangentDist(point, Points[right + 3]);

			Points[right - 1] = new Vector3(lt, point.y);
			Points[right]	  = point;
			Points[right + 1] = new Vector3(rt, point.y);

			Modes[right - 1] = PointMode.Auto;
			Modes[right]	 = PointMode.Auto;
			Modes[right + 1] = PointMode.Auto;
			
		} else if (right > -1) { // Found no left key
			// Inserting before the first key shifts the whole array by 3, so the old first key
			// moves to index 3.
			this.ShiftPointsRight(0);
			
			float rightDistAbs = Mathf.Abs(Points[3].x - point.x);
			// For a neighbour 2 units away the offset is clamped up to 0.1 instead of 0.2*0.1 =
			// 0.02.
			float ltdist = Mathf.Clamp(rightDistAbs * DEFAULT_TANGENT_DIST, DEFAULT_TANGENT_DIST, float.MaxValue);
			Points[0] = point;
			Points[1] = new Vector3(point.x + ltdist, point.y);
			Points[2] = new Vector3(Points[3].x - ltdist, Points[3].y);
			
			Modes[0] = PointMode.Auto;
			Modes[1] = PointMode.Auto;
			Modes[2] = PointMode.Auto;
			
		} else if (left > -1) { // Found no right key
			float leftDistAbs = Mathf.Abs(Points[left].x - point.x);
			float rtdist = Mathf.Clamp(leftDistAbs * DEFAULT_TANGENT_DIST, DEFAULT_TANGENT_DIST, float.MaxValue);
			// Appending after the last key fills the three new slots at the end: the old key's
			// right tangent, the new key's left tangent, and the new key.
			Points[left + 1] = new Vector3(Points[left].x + rtdist, Points[left].y);
			Points[left + 2] = new Vector3(point.x - rtdist, point.y);
			Points[left + 3] = point;
			Modes[left + 1] = PointMode.Auto;
			Modes[left + 2] = PointMode.Auto;
			Modes[left + 3] = PointMode.Auto;
		}

		EnforceModesAll();
		UpdateAll();
	}

	public void ShiftPointsRight(int start) {
		if (Points.Length <= 1) {
			return;
		}

		// The loop runs from the end so that each source index i-3 is read before it is
		// overwritten. Entries below start+3 are left as they were.
		for (int i = Points.Length - 1; i >= 0; i--) {
			
			if (i - 3 < start) {
				break;
			}
			
			Points[i] = Points[i - 3];
			Modes[i] = Modes[i - 3];
		}
	}

	public void ShiftPointsLeft(int start) {
		// The removed range is start-1..start+1, clamped to the array. At either end it is widened
		// by one so that three entries still go. For example, start 0 removes indices 0..2.
		int backIndex = Mathf.Clamp(start - 1, 0, this.Points.Length - 1);
		int frontIndex = Mathf.Clamp(start + 1, 0, this.Points.Length - 1);
		
		if (start == 0) {
			frontIndex = Mathf.Clamp(frontIndex + 1, 0, this.Points.Length - 1);
		}
		if (start == this.Points.Length - 1) {
			backIndex = Mathf.Clamp(backIndex - 1, 0, this.Points.Length - 1);
		}
		
		int shiftCount = Mathf.Clamp(frontIndex - backIndex + 1, 0, Points.Length);

		for (int i = 0; i < Points.Length; i++) {
			
			if (i > frontIndex) {
				// This only moves entries down. The caller must shrink both arrays by shiftCount
				// (3) afterwards.
				Points[i - shiftCount] = Points[i];
				Modes[i - shiftCount] = Modes[i];
			}
			
		}
	}

	public Vector3 Evaluate(float t, bool convertToConstantTime = false, bool ignoreConstantCurve = false) {
		if (convertToConstantTime && this.CurveCount > 0) {
			// The map is rebuilt when it is missing or its size does not match 25 samples per
			// segment plus one.
			if (_arcTimeLengthMap == null || _arcTimeLengthMap.Count == 0 || _arcTimeLengthMap.Count < BezierUtility.APPROXIMATION_INTERVALS || (_arcTimeLengthMap.Count - 1) / CurveCount % BezierUtility.APPROXIMATION_INTERVALS != 0) {
				UpdateArcTimeLengthMap();
			}
			t = BezierUtility.GetConstantTime(t, _arcTimeLengthMap);
		}
		
		int i;

		// t of 1 or more is pinned to the last segment with local t 1. Otherwise t is split into a
		// segment index and a 0..1 local t. For example, t 0.5 over 4 segments gives segment 2
		// with local t 0.
		if (t >= 1f) {
			t = 1f;
			i = Points.Length - 4;
		} else {
			t = Mathf.Clamp01(t) * CurveCount;
			i = (int)t;
			t -= i;
			i *= 3;
		}

		// A constant segment holds its start key's value and jumps to the end key only at the end
		// of the segment.
		if (IsConstantCurve(i) && !ignoreConstantCurve) {
			// last constant curve
			if (i == Points.Length - 1 || (t + float.Epsilon) >= 1f) {
				return GetControlPoint(i + 3);
			} else {
				return GetControlPoint(i);
			}
		}

		return BezierUtility.GetPoint(GetControlPoint(i), GetControlPoint(i + 1), GetControlPoint(i + 2), GetControlPoint(i + 3), t);
	}

	public bool IsConstantCurve(int key) {
		// A segment counts as constant if either tangent or the end key is marked Constant.
		return GetControlPointMode(key + 1) == PointMode.Constant || GetControlPointMode(key + 2) == PointMode.Constant || GetControlPointMode(key + 3) == PointMode.Constant;
	}

	public int[] GetPointsInBounds(Bounds bounds) {

		int[] indices = new int[0];

		for (int i = 0; i < Points.Length; i++) {
			Vector3 point = GetControlPoint(i);
			if (bounds.Contains(point) && i % 3 == 0) {
				Array.Resize<int>(ref indices, indices.Length + 1);
				indices[indices.Length - 1] = i;
			}
		}

		return indices;
	}

	public void Reset() {
		this.Points = new Vector3[0];
		this.Modes = new PointMode[0];
		UpdateAll();
	}

	/// <summary>
	/// Determines whether the index points to an existing control point
	/// </summary>
	public bool ValidatePoint(int i) {
		return Points != null && i >= 0 && i < Points.Length;
	}

	/// <summary>
	/// Call this method to clamp the tangents so they don't overlap a key's x time position
	/// </summary>
	/// <returns>The tangent to key radius.</returns>
	/// <param name="i">Key index the tangents points to</param>
	/// <param name="p">new position</param>
	public Vector3 ClampTangentToKeyRadius(int i, Vector3 p) {
		
		int left = i - 1;
		int right = i + 1;
		
		if (left % 3 == 0 && this.ValidatePoint(left)) {
			Vector3 lp = this.GetControlPoint(left);
			if (p.x < lp.x) {
				// Clamping to [lp.x, lp.x+MAX] only runs when p.x < lp.x, so in effect p.x is
				// raised to the key's time.
				p.x = Mathf.Clamp(p.x, lp.x, lp.x + MAX_TANGENT_DIST);
			}
			if (LockTangentsToMinDistance) {
				Vector3 lvec = p - lp;
				// This rescales the offset from the key to length MAX_TANGENT_DIST. A tangent
				// lying on the key gives a zero magnitude.
				Vector3 clvec = lp + (lvec / lvec.magnitude * MAX_TANGENT_DIST);
				p = clvec;
			}
		}
		
		if (right % 3 == 0 && this.ValidatePoint(right)) {
			Vector3 rightp = this.GetControlPoint(right);
			if (p.x > rightp.x) {
				p.x = Mathf.Clamp(p.x, rightp.x - MAX_TANGENT_DIST, rightp.x);
			}
			if (LockTangentsToMinDistance) {
				Vector3 vec = p - rightp;
				Vector3 cvec = rightp + (vec / vec.magnitude * MAX_TANGENT_DIST);
				p = cvec;
			}
		}
		
		return p;
	}

	/// <summary>
	/// Determines whether this position falls withing the start and end bounds of this Bezier
	/// </summary>
	public bool WithinRange(Vector3 screenPosition) {
		Vector3 start = GetControlPoint(0);
		Vector3 end = GetControlPoint(this.ControlPointCount - 1);
		
		return screenPosition.x > start.x && screenPosition.x < end.x;
	}

	/// <summary>
	/// Converts a position in screen space to a unit alongside the bounds of this spline
	/// </summary>
	/// <returns>The curve point.</returns>
	/// <param name="screenPosition">Screen position.</param>
	public Vector3 ScreenToCurvePoint(Vector3 screenPosition) {
		Vector3 retVal = Vector3.zero;
		
		Vector3 start = GetControlPoint(0);
		Vector3 end = GetControlPoint(this.ControlPointCount - 1);
		
		if (screenPosition.x < start.x || screenPosition.x > end.x) {
			return retVal;
		}
		
		Vector3 splineLength = end - start;
		Vector3 screenPoint = screenPosition - start;
		
		// The parameter is the ratio of straight-line distances from the first key, not the ratio
		// of arc length.
		return this.Evaluate(screenPoint.magnitude / splineLength.magnitude, false, false); 
	}

	public void UpdateArcTimeLengthMap() {
		_arcTimeLengthMap = BezierUtility.GetArcTimeLengthMap(this);
	}

	public void UpdateAnimationCurve() {
		Curve = this.ToAnimationCurve();
	}

	/// <summary>
	/// Converts the spline object into a unity animation curve
	/// </summary>
	/// <returns></returns>
	public AnimationCurve ToAnimationCurve() {
		
		if (CurveCount == 0) {
			return new AnimationCurve();
		}

		Keyframe[] frames = new Keyframe[CurveCount + 1];
		
		for (int i=0; i<frames.Length; i++) {
			
			int keyIndex = i * 3;
			
			Vector3 key = Points[keyIndex];
			// 90 is the tangent value used at the open ends: the first key's in-tangent and the
			// last key's out-tangent.
			float left = 90f;
			float right = 90f;
			
			if (i > 0) {
				Vector3 prevKey = Points[keyIndex - 1] - key;
				Vector3 prevKeyNorm = prevKey / prevKey.magnitude;
				
				// Keyframe tangents are slopes, taken as rise over run of the direction to the
				// tangent point.
				Vector3 cross1 = Vector3.Cross(prevKeyNorm, Vector3.forward);
				Vector3 cross2 = Vector3.Cross(prevKeyNorm, Vector3.up);
				
				left = prevKeyNorm.y / prevKeyNorm.x;
			}
			
			if (i < frames.Length - 1) {
				
				Vector3 nextKey = Points[keyIndex + 1] - key;
				Vector3 nextKeyNorm = nextKey / nextKey.magnitude;
				
				Vector3 cross1 = Vector3.Cross(nextKeyNorm, Vector3.forward);
				Vector3 cross2 = Vector3.Cross(nextKeyNorm, Vector3.up);
				right = nextKeyNorm.y / nextKeyNorm.x;
			}
			
			frames[i] = new Keyframe(key.x, key.y, left, right);
		}
		
		return new AnimationCurve(frames);
	}

	/// <summary>
	/// Determines the closest point to this position.
	/// </summary>
	/// <returns>The closest position.</returns>
	/// <param name="position">Position.</param>
	/// <param name="ignoreTangents">If set to <c>true</c> ignore tangents.</param>
	public int ClosestPoint(Vector3 position, bool ignoreTangents = false, float min = 0.1f) {
		int index = -1;
		float closest = float.MaxValue;
		
		for (int i = 0; i < ControlPointCount; i++) {
			
			if (ignoreTangents && i % 3 != 0) {
				continue;
			}
			
			Vector3 pt = Points[i];
			float dist = (position - pt).magnitude;
			
			if (dist < closest) {
				index = i;
				closest = dist;
			}
		}
		
		return index;
	}

	#region Private Tangent Enforcement Utility Functions

	/// <summary>
	/// Updates component tangents to auto frame the key
	/// </summary>
	/// <param name="key">Index of the changed control point in Points</param>
	/// <param name="leftTangent">Left tangent</param>
	/// <param name="rightTangent">Right tangent</param>
	private void UpdateAutoMode(int key, int leftTangent, int rightTangent) {

		// EnforceMode passes -1 when a tangent index has no adjacent key.
		if (key == -1) {
			return;
		}

		Vector3 tangentA = Vector3.zero;
		Vector3 tangentB = Vector3.zero;

		Vector3 point = this.Points[key];

		// Working in units of the bounds keeps the angles independent of the timeline's time and
		// value scales. Zero spans are replaced by 1 to avoid dividing by zero.
		Vector3 windowMax = SplineBounds.max;
		Vector3 windowMin = SplineBounds.min;
		Vector3 windowLength = windowMax - windowMin;

		// clamp proportions in case width or height is zero
		Vector3 pointA90 = Vector3.right;
		Vector3 pointB90 = Vector3.left;

		Vector3 pointA = Vector3.zero;
		Vector3 pointA1 = Vector3.zero;
		Vector3 pointB = Vector3.zero;
		Vector3 pointB1 = Vector3.zero;

		Vector3 controlPointB = point - windowMin;
	
		if (windowLength.x == 0) {
			windowLength.x = 1;
		}
		
		if (windowLength.y == 0) {
			windowLength.y = 1;
		}
			
		controlPointB = new Vector3(controlPointB.x / windowLength.x, controlPointB.y / windowLength.y);
		
		// is not the first spline element
		if (key > 0) {
			// These read the neighbouring keys (key±3), not the tangents, to get the directions to
			// the previous and next keys.
			Vector3 leftTangentPoint = this.Points[key - 3];
			pointB1 = leftTangentPoint - windowMin - (point - windowMin);

			pointB90 = pointB1;
			pointB90 = new Vector3(pointB90.x / windowLength.x, pointB90.y / windowLength.y);

			pointB = pointB90;
			pointB90 = pointB90.normalized;
		}
		
		// left is unit down
		pointB90 *= -1;

		// is not the last spline element
		if (key < Points.Length - 1) {
			
			Vector3 rightTangentPoint = this.Points[key + 3];
			pointA1 = rightTangentPoint - windowMin - (point - windowMin);

			pointA90 = pointA1;
			pointA90 = new Vector3(pointA90.x / windowLength.x, pointA90.y / windowLength.y);

			pointA = pointA90;
			pointA90 = pointA90.normalized;
		}

		// to be used if only 1 spline is here
		if (key <= 0) {
			// An end key has only one neighbour, so both directions are copied from that one side.
			pointB90 = pointA90;
		}

		if (key >= Points.Length - 1) {
			pointA90 = pointB90;
		}
					
		// get max and min points
		Vector3 maxMinRatioA = -pointB90 + controlPointB;
		Vector3 maxMinRatioB = controlPointB;
		Vector3 maxMinRatioC = pointA90 + controlPointB;
					
		Vector3[] maxPoints = new Vector3[] { maxMinRatioA, maxMinRatioB, maxMinRatioC };
		Bounds maxPointBounds = CalculateBounds(maxPoints);
		Vector3 maxPointBoundsLength = maxPointBounds.max - maxPointBounds.min;

		if (maxPointBoundsLength.x == 0) {
			maxPointBoundsLength.x = 1;
		}
		if (maxPointBoundsLength.y == 0) {
			maxPointBoundsLength.y = 1;
		}
		float controlMaxMinRatioPosition = 0.5f;

		// percentage to next spline node
		float angleVertVert = Vector3.Angle(pointB90, pointA90);
		bool rightMax = pointA90.y > pointB90.y;
		Vector3 maxSpline = rightMax ? pointA90 : pointB90;
					
		float normalDivision = 1f;
		float clampRange = 60f;
					
		float pointBCombinedProjectionLength = Mathf.Abs(pointB.x) + Mathf.Abs(pointA.x);
		float pointBCombinedY = Mathf.Abs(pointB.y) + Mathf.Abs(pointA.y);
					
		float pointBPercentageProjectionLengthX = (pointBCombinedProjectionLength == 0) ? 0f : Math.Abs(pointB.x) / pointBCombinedProjectionLength;
		float pointBPercentageProjectionLengthY = (pointBCombinedY == 0) ? 0f : Math.Abs(pointB.y) / pointBCombinedY;
		float pointBmagnitude = new Vector3(pointBPercentageProjectionLengthX * clampRange, pointBPercentageProjectionLengthY * normalDivision).magnitude;

		float pointAPercentageProjectionLengthX = (pointBCombinedProjectionLength == 0) ? 0f : Mathf.Abs(pointA.x) / pointBCombinedProjectionLength;
		float pointAPercentageProjectionLengthY = (pointBCombinedY == 0) ? 0f : Mathf.Abs(pointA.y) / pointBCombinedY;
		float pointAmagnitude = new Vector3(pointAPercentageProjectionLengthX * clampRange, pointAPercentageProjectionLengthY * normalDivision).magnitude;

		float pointsCombinedMagnitude = pointBmagnitude + pointAmagnitude;
		
		// apex at next control point
		if (pointsCombinedMagnitude < float.Epsilon) {
			return;
		}
		
		// percentage to next spline node
		float pointBPercent = pointBmagnitude / pointsCombinedMagnitude;
		float pointAPercent = pointAmagnitude / pointsCombinedMagnitude;
		
		if (rightMax)
		{
			controlMaxMinRatioPosition = pointAPercent;
		}
		else
		{
			controlMaxMinRatioPosition = pointBPercent;
		}
						
		// adjust percentage so apex is within 75 - 25 in relation to two nodes
		controlMaxMinRatioPosition = QuadEaseInOut(controlMaxMinRatioPosition);
		// The tangent direction is the upper neighbour direction rotated toward the other one by
		// that fraction of the angle between them.
		Vector3 tangentLocation = Quaternion.Euler(0, 0, -(angleVertVert * controlMaxMinRatioPosition)) * maxSpline;
		Vector3 tangentLocationTwo = -tangentLocation;
		
		// get averageLength based on two points
		float averageLength_WindowXYLength_;
		float lastFrameDist = (pointB.magnitude * 2);
		float nextFrameDist = (pointA.magnitude * 2);

		if (key > 0)
		{	
			float averageDist = (key < (Points.Length - 1) ? nextFrameDist : lastFrameDist);
			averageLength_WindowXYLength_ = averageDist * QuadEaseInOut(pointBPercent);
						
			float edgeLengthMax = pointB.x * 0.3333f;
			float edgeLengthMin = pointB.x * 0.2f;
			float averLengthClamped = averageLength_WindowXYLength_;

			Vector3 leftTangentLocation = tangentLocationTwo.normalized;
			leftTangentLocation *= averLengthClamped;
			
			if (leftTangentLocation.x < edgeLengthMax)
			{
				float dif = edgeLengthMax / leftTangentLocation.x;
				leftTangentLocation.x = edgeLengthMax;
				leftTangentLocation.y = leftTangentLocation.y * dif;
			}
			else if (leftTangentLocation.x > edgeLengthMin)
			{
				float dif = edgeLengthMin / leftTangentLocation.x;
				leftTangentLocation.x = edgeLengthMin;
				leftTangentLocation.y = leftTangentLocation.y * dif;
			}
			
			Vector3 outMaxMinRatioA = new Vector3(leftTangentLocation.x * windowLength.x,  leftTangentLocation.y * windowLength.y);
			tangentA = point + outMaxMinRatioA;
		}
							
		// set orientation based on two catmull points		
		if (key < Points.Length - 1)
		{
			// get averageLength based on two points	
			float averageLengthC = (key > 0 ? lastFrameDist : nextFrameDist);
			float averageLength_WindowXYLength = averageLengthC * QuadEaseInOut(pointAPercent);
				
			float edgeLengthMax = pointA.x * 0.3333f;
			float edgeLengthMin = pointA.x * 0.2f;
			float averLengthClamped = averageLength_WindowXYLength;

			Vector3 rightTangentLocation = tangentLocation.normalized;
			rightTangentLocation *= averLengthClamped;
			
			if (rightTangentLocation.x > edgeLengthMax)
			{
				float dif = edgeLengthMax / rightTangentLocation.x;
				rightTangentLocation.x = edgeLengthMax;
				rightTangentLocation.y = rightTangentLocation.y * dif;
			}
			else if (rightTangentLocation.x < edgeLengthMin)
			{
				float dif = edgeLengthMin / rightTangentLocation.x;
				rightTangentLocation.x = edgeLengthMin;
				rightTangentLocation.y = rightTangentLocation.y * dif;
			}
			

			Vector3 outMaxMinRatioB = new Vector3(rightTangentLocation.x * windowLength.x,  rightTangentLocation.y * windowLength.y);
			tangentB = point + outMaxMinRatioB;
		}
		
		// The tangents are written only at the end, so the computations above read the unchanged
		// points.
		if (leftTangent >= 0)
			Points[leftTangent] = tangentA;
		if (rightTangent >= 0)
			Points[rightTangent] = tangentB;
	}
	
	private void UpdateLinearMode(int key, int tangent) {

		if (tangent == -1) {
			return;
		}

		// Linear puts the tangent on the neighbouring key, so the segment becomes a straight line.
		if (tangent < key) {
			Vector3 t1cp = this.Points[key - 3];
			this.Points[tangent] = t1cp;
		}
		
		if (tangent > key) {
			Vector3 t2cp = this.Points[key + 3];
			this.Points[tangent] = t2cp;
		}
	}
	
	private void UpdateFreeMode(int key, int leftTangent, int rightTangent, bool movingLeft, bool movingRight) {
		
		Vector3 keyPoint = Points[key];
		
		// updating tangent #1 
		if (leftTangent >= 0 && leftTangent <= Points.Length - 1) {
			Vector3 tangent1 = Points[leftTangent] - keyPoint;
			Vector3 tangent1norm = tangent1.normalized;
			
			Vector3 control1Vec = Points [key - 3] - keyPoint;
			float control1mag = control1Vec.magnitude;
			// The tangent keeps its direction but is rescaled, then clamped so its x is a third of
			// the time gap to the neighbour key.
			Vector3 enforcedPoint = tangent1norm * control1mag;
			
			float tangentMaxClamp = control1Vec.x * 0.3333f;
			
			if (movingLeft) {
				enforcedPoint = GetClampedVectorX(enforcedPoint, tangentMaxClamp);
				Points [leftTangent] = keyPoint + enforcedPoint;
			} else if (rightTangent != -1) {
				// When the opposite tangent is being dragged, this one is mirrored through the key
				// to stay collinear with it. Its length is a third of the distance to the
				// neighbour.
				Vector3 rightTangentPoint = keyPoint - Points [rightTangent];
				Vector3 cp1 = (rightTangentPoint.normalized * (Vector3.Distance(keyPoint, Points[key - 3]) * 0.3333f));
				cp1 = GetClampedVectorX(cp1, tangentMaxClamp);
				Points [leftTangent] = keyPoint + cp1;
			}
		}	
		
		// updating tangent #2
		if (rightTangent >= 0 && rightTangent <= Points.Length - 1) {
			Vector3 tangent2 = Points[rightTangent] - keyPoint;
			Vector3 tangent2norm = tangent2.normalized;
			
			Vector3 control2Vec = Points[key + 3] - keyPoint;
			float control2mag = control2Vec.magnitude;
			Vector3 enforcedPoint = tangent2norm * control2mag;
			
			float tangentMaxClamp = control2Vec.x * 0.3333f;
			
			if (movingRight) {
				enforcedPoint = GetClampedVectorX(enforcedPoint, tangentMaxClamp);
				Points[rightTangent] = keyPoint + enforcedPoint;	
			} else if (leftTangent != -1) {
				Vector3 leftTangentPoint = keyPoint - Points[leftTangent];
				Vector3 cp2 = leftTangentPoint.normalized * (Vector3.Distance(keyPoint, Points[key + 3]) * 0.3333f);
				cp2 = GetClampedVectorX(cp2, tangentMaxClamp);
				Points[rightTangent] = keyPoint + cp2;
			}
		}
	}
	
	private Vector3 GetClampedVectorX(Vector3 a, float clamp) {
		// This rescales so that x equals clamp while keeping the x:y ratio. When y is zero,
		// proportion is infinite and y becomes 0.
		float proportion = a.x / a.y;
		a.x = clamp;
		a.y = clamp / proportion;
		return a;
	}
	
	private Vector3 GetClampedVectorY(Vector3 a, float clamp) {
		float proportion = a.y / a.x;
		a.y = clamp;
		a.x = clamp / proportion;
		return a;
	}

	#endregion

	#region Private Utility Functions
	/// <summary>
	/// Tangent distances are clamped before the bounds, the curve and the arc map are rebuilt, so
	/// all three see the final points.
	/// </summary>
	private void UpdateAll() {
		this.EnforceTangentDistances();
		this.UpdateSplineBounds();
		UpdateAnimationCurve ();
		this.UpdateArcTimeLengthMap();
	}
	
	/// <summary>
	/// Moves the adjacent tangents of a key along with it
	/// </summary>
	private void EnforceAdjacentTangentMove(int index, Vector3 delta) {
		if (index % 3 != 0) {
			return;
		}

		if (index > 0) {
			Points[index - 1] += delta;
		}
		
		if (index + 1 < Points.Length) {
			Points[index + 1] += delta;
		}

	}


	private void EnforceTangentDistances() {
		for (int i=0; i<ControlPointCount; i++) {
			
			if (i % 3 != 0) {
				continue;
			}
			Vector3 p = Points [i];

			// Every left tangent is held between the previous key and this key in x and z, and
			// every right tangent between this key and the next. This keeps the curve
			// single-valued in time.
			if (i > 0) {
				Vector3 pointA = Points[i - 1];
				
				// if not the first curve
				if (i > 2) {
					Vector3 prevRightKey = Points [i - 3];
					pointA = new Vector3(
						Mathf.Clamp(pointA.x, prevRightKey.x, p.x),
						pointA.y,
						Mathf.Clamp(pointA.z, prevRightKey.z, p.z));
				}

				Points [i - 1] = pointA;
			}
			
			if (i + 1 < Points.Length) {
				Vector3 pointB = Points[i + 1];
				
				// if not the last curve
				if (i + 3 < Points.Length) {
					Vector3 nextLeftKey = Points [i + 3];
					pointB = new Vector3(
						Mathf.Clamp(pointB.x, p.x, nextLeftKey.x),
						pointB.y,
						Mathf.Clamp(pointB.z, p.z, nextLeftKey.z));
				}

				Points [i + 1] = pointB;
			}
		}
	}

	// Gets the default left tangent position for a key
	private float GetDefaultLeftTangentDist(Vector3 key, Vector3 tangent) {
		float dist = Mathf.Abs(tangent.x - key.x);
		// The result is 10% of the gap back from the key and at least DEFAULT_TANGENT_DIST away.
		// For a key at 5 and a neighbour at 8, this gives 4.7.
		return Mathf.Clamp(key.x - (dist * DEFAULT_TANGENT_DIST), float.MinValue, key.x - DEFAULT_TANGENT_DIST);
	}
	
	// Gets the default right tangent position for a key
	private float GetDefaultRightTangentDist(Vector3 key, Vector3 tangent) {
		float dist = Mathf.Abs(tangent.x - key.x);
		return Mathf.Clamp(key.x + (dist * DEFAULT_TANGENT_DIST), key.x + DEFAULT_TANGENT_DIST, float.MaxValue);
	}

	/// <summary>
	/// We update the built in bounding box and cache it within the spline for fast frustrum calculations
	/// and for updating bounds relative to the initial orientation of the spline
	/// </summary>
	private void UpdateSplineBounds() {

		// A single key gives zero-size bounds at that key. Only keys are included, not tangents.
		if (CurveCount == 0) {
			if (Points.Length > 0) {
				_splineBounds = new Bounds(Points[0], Vector3.zero);
			} else {
				_splineBounds = new Bounds(Vector3.zero, Vector3.zero);
			}
			return;
		}

		// max starts at zero, so bounds whose keys are all negative still stretch to the origin on
		// that axis.
		Vector3 max = Vector3.zero;
		Vector3 min = Vector3.zero;
		
		for (int i = 0; i <= CurveCount; i++) {
			Vector3 key = Points [i * 3];
			
			if (i == 0) {
				min = key;
			}
			
			if (key.x > max.x) {
				max.x = key.x;
			}
			
			if (key.y > max.y) {
				max.y = key.y;
			}
			
			if (key.z > max.z) {
				max.z = key.z;
			}
			
			if (key.x < min.x) {
				min.x = key.x;
			}
			
			if (key.y < min.y) {
				min.y = key.y;
			}
			
			if (key.z < min.z) {
				min.z = key.z;
			}
		}

		var size = max - min;
		var center = min + (size * 0.5f);

		_splineBounds = new Bounds(center, size);
	}

	/// <summary>
	/// Enforces all the modes
	/// </summary>
	private void EnforceModesAll() {
		for (int i=0; i<ControlPointCount; i++) {
			EnforceMode(i * 3);
		}
	}

	
	/// <summary>
	/// Updates the control points tangents when moved, transforming its adjacent tangents
	/// and mode when needed
	/// </summary>
	/// <param name="index">Index.</param>
	private void EnforceMode(int index) {
		// A lone key has no tangents. Index -1 also lands here when a Mixed key has no tangent on
		// one side.
		if (index < 0 || index >= Modes.Length || Modes.Length == 1) {
			return;
		}
			
		// The bounds are refreshed first because UpdateAutoMode normalizes against them.
		UpdateSplineBounds();
		
		PointMode mode = Modes[index];
		
		// We only want to update auto mode based on tangent adjustments
		if (index % 3 != 0) {
			
			int key = -1;
			int leftTangent = -1;
			int rightTangent = -1;
			bool movingLeft = false;
			bool movingRight = false;
			
			// A tangent right after a key is that key's right tangent, and one right before a key
			// is its left tangent.
			if (index - 1 >= 0 && (index - 1) % 3 == 0) {
				key = index - 1;
				leftTangent = index - 2;
				rightTangent = index;
				movingRight = true;
				
			} else if (index + 1 <= Points.Length - 1 && (index + 1) % 3 == 0) {
				key = index + 1;
				leftTangent = index;
				rightTangent = index + 2;
				movingLeft = true;
			}

			switch (Modes[key]) {
				case PointMode.Flat: {
					// Dragging a tangent of a Flat key turns the key and its tangents into Free,
					// and the Free update then moves the opposite tangent.
					Modes[key] = PointMode.Free;
					if (leftTangent >= 0)
						Modes[leftTangent] = PointMode.Free;
					if (rightTangent < Modes.Length)
						Modes[rightTangent] = PointMode.Free;
					UpdateFreeMode(key, leftTangent, rightTangent, movingLeft, movingRight);
					break;
				}
				case PointMode.Free: {
					UpdateFreeMode(key, leftTangent, rightTangent, movingLeft, movingRight);
					break;
				}
				case PointMode.Mixed: {
					switch (mode) {
						case PointMode.Auto: {
							UpdateAutoMode(key, leftTangent, rightTangent);
							break;
						}
						case PointMode.Constant: { // do nothing
							break;
						}
						case PointMode.Linear: {
							UpdateLinearMode(key, index);
							break;
						}
						case PointMode.Free: {
							if (index == leftTangent) {
								UpdateFreeMode(key, leftTangent, -1, true, false);
							}
		
							if (index == rightTangent) {
								UpdateFreeMode(key, -1, rightTangent, false, true);
							}
							
							break;
						}
					}
					break;
				}
				default: {
					// Dragging a tangent of an Auto, Linear or Constant key breaks the key, so its
					// tangents become Free under a Mixed key.
					SetPointMode(key, PointMode.Broken);
					break;
				}
			}
			
			// the entity we are updating is the key itself
		} else {

			int leftTangent = -1;
			Vector3 leftPoint = Vector3.zero;
			
			int rightTangent = -1;
			Vector3 rightPoint = Vector3.zero;
			
			if (index > 0) {
				leftTangent = index - 1;
			}
			
			if (index < Points.Length - 1) {
				rightTangent = index + 1;
			}
			
			switch (mode) {
				case PointMode.Auto: {
					this.UpdateAutoMode(index, leftTangent, rightTangent);
					break;
				}
				case PointMode.Free: {
					UpdateFreeMode(index, leftTangent, rightTangent, false, false);
					break;
				}
				case PointMode.Flat: {
					if (leftTangent >= 0) {
						// Flat tangents are horizontal, with x at a third of the gap to the
						// neighbour key. The value is added to the key, so y equals the key's y.
						leftPoint.x = (Points[index - 3] - Points[index]).x * 0.33333f;
						leftPoint = leftPoint + Points[index];
					}

					if (rightTangent >= 0) {
						rightPoint.x = (Points[index + 3] - Points[index]).x * 0.33333f;
						rightPoint = rightPoint + Points[index];
					}

					if (leftTangent >= 0) {
						Points[leftTangent] = leftPoint;
					}

					if (rightTangent >= 0) {
						Points[rightTangent] = rightPoint;
					}
					break;
				}
				case PointMode.Mixed: {
					// A Mixed key reapplies each tangent's own mode through the tangent branch
					// above.
					EnforceMode(leftTangent);
					EnforceMode(rightTangent);
					break;
				}
				case PointMode.Broken: {
					break;
				}
				case PointMode.Linear: {
					UpdateLinearMode(index, leftTangent);
					UpdateLinearMode(index, rightTangent);
					break;
				}
			}
		}
	}

	void EnforceTangentMode(int key, int tangent, PointMode mode) {
		if (tangent == -1) {
			return;
		}

	}
	
	float SineEaseInOut(float t){ 
		var ts = 0f;
		t /= 0.5f;
		if (t < 1f) {
			ts = 0.5f * Mathf.Sin (Mathf.PI * (t / 2));
		} else {
			ts = -0.5f * (Mathf.Cos (Mathf.PI * ((t - 1) / 2)) - 2);
		}
		return ts;
	}
	
	// cube ease in/out for spline, cube is much better for building anchors
	float CubicEaseInOut(float t) {
		var ts = 0f;
		t /= 0.5f;
		if (t < 1f) {
			ts = 0.5f * t * t * t;
		} else {
			t -= 2f;
			ts = 0.5f * (t * t * t + 2);
		}
		return ts;
	}
	
	// quad ease in/out for building anchors on control points
	float QuadEaseInOut(float t) {
		var ts = 0f;
		// The input is expected in 0..1. The result is 2t² up to 0.5 and mirrored above it, so 0
		// maps to 0, 0.5 to 0.5 and 1 to 1.
		t /= 0.5f;
		if (t < 1f) {
			ts = 0.5f * t * t;
		} else {
			t -= 1f;
			ts = -0.5f * (t * (t - 2) - 1); 
		}
		return ts;
	}

	/// <summary>
	/// Calculates the bounds.
	/// </summary>
	/// <returns>The bounds.</returns>
	/// <param name="points">Points.</param>
	private Bounds CalculateBounds(Vector3[] points) {
		if (points.Length == 0) {
			return new Bounds(Vector3.zero, Vector3.zero);
		} 

		// max starts at zero, the same as in UpdateSplineBounds, so the box always includes the
		// origin on axes whose values are all negative.
		Vector3 max = Vector3.zero;
		Vector3 min = Vector3.zero;
		
		for (int i = 0; i < points.Length; i++) {
			Vector3 key = points[i];
			
			if (i == 0) {
				min = key;
			}
			
			if (key.x > max.x) {
				max.x = key.x;
			}
			
			if (key.y > max.y) {
				max.y = key.y;
			}
			
			if (key.z > max.z) {
				max.z = key.z;
			}
			
			if (key.x < min.x) {
				min.x = key.x;
			}
			
			if (key.y < min.y) {
				min.y = key.y;
			}
			
			if (key.z < min.z) {
				min.z = key.z;
			}
		}

		var size = max - min;
		var center = min + (size * 0.5f);

		return new Bounds(center, size);
	}

	#endregion

	#region 1st derivatives

	private Vector3 GetQuadraticFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, float t) {
		return 2f * (1f - t) * (p1 - p0) + 2f * t * (p2 - p1);
	}

	private Vector3 GetCubicFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
		float u = 1f - t;
		// This is the standard cubic bezier derivative: 3(1-t)²(p1-p0) + 6(1-t)t(p2-p1) +
		// 3t²(p3-p2).
		return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
	}

	#endregion
}
