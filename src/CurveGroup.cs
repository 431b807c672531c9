/*
 * Bundles one to three Bezier splines, one per vector axis, and samples them together into a
 * Vector3. EvaluateToVector3 asks SuperCamUtility for bounds across all splines and for a per-axis
 * time for the normalized input. It then reads the y of each spline's evaluated point as that
 * axis's value, and caches the bounds between calls under the conditions in that method. Missing
 * splines leave their component at 0.
 */
using UnityEngine;

/// <summary>
/// Little utility class for dealing with Super Cam Bezier splines
/// </summary>
[System.Serializable]
public class CurveGroup
{
    /// <summary>
    /// Unity serializes only the splines, the name and Displayed; the cache fields below are
    /// private without SerializeField and are not serialized.
    /// </summary>
    [SerializeField]
    private BezierSpline[] _splines;
    public BezierSpline[] Splines { get { return _splines; } }
    [SerializeField]
    private string _name;
    public string Name { get { return _name; } }
    public bool Displayed = true;

    /// <summary>
    /// Holds the per-axis spline times from the latest evaluation and is recomputed on every call.
    /// </summary>
    private Vector3 _timePerAxis;
    private Bounds _totalBounds;
    private bool _initialized = false;
    private float _lastDuration = 0f;

    public CurveGroup (string name, int splines = 3)
    {
        _name = name;
        // A requested count of 0 becomes 1 and 5 becomes 3; slots are filled in the order X, Y, Z.
        splines = Mathf.Clamp(splines, 1, 3);
        _splines = new BezierSpline[splines];

        if (splines >= 1)
        {
            BezierSpline curveX = new BezierSpline();
            curveX.Initialize("X");
            curveX.SplineColor = Color.red;
            _splines[0] = curveX;
        }
        if (splines >= 2)
        {
            BezierSpline curveY = new BezierSpline();
            curveY.Initialize("Y");
            curveY.SplineColor = Color.green;
            _splines[1] = curveY;
        }
        if (splines >= 3)
        {
            BezierSpline curveZ = new BezierSpline();
            curveZ.Initialize("Z");
            curveZ.SplineColor = Color.blue;
            _splines[2] = curveZ;
        }
    }

    public void ResetCurves()
    {
        for (int i = 0; i < _splines.Length; i++)
        {
            _splines[i].Reset();
        }
    }

    // Expects 0 to 1 normalized
    public Vector3 EvaluateToVector3(float t, float duration)
    {
        BezierSpline curveX = null;
        BezierSpline curveY = null;
        BezierSpline curveZ = null;
        if (_splines.Length >= 1)
        {
            curveX = _splines[0];
        }
        if (_splines.Length >= 2)
        {
            curveY = _splines[1];
        }
        if (_splines.Length >= 3)
        {
            curveZ = _splines[2];
        }
        // Bounds are rebuilt on every call unless Setup.fromMenu is set; in that case they are
        // rebuilt only on the first call or when the duration differs from the cached one.
        if (!Setup.fromMenu || !_initialized || _lastDuration != duration)
        {
            _lastDuration = duration;
            _initialized = true;
            _totalBounds = SuperCamUtility.GetControlCurveBounds(Splines, duration);
        }
        _timePerAxis = SuperCamUtility.TimePerAxis(t, _totalBounds, curveX, curveY, curveZ);
        float x = 0f;
        float y = 0f;
        float z = 0f;
        // The spline's y is read as the value at the per-axis time, since x carries the time.
        if (curveX != null) x = curveX.Evaluate(_timePerAxis.x, true, false).y;
        if (curveY != null) y = curveY.Evaluate(_timePerAxis.y, true, false).y;
        if (curveZ != null) z = curveZ.Evaluate(_timePerAxis.z, true, false).y;
        return new Vector3(x, y, z);
    }

    public BezierSpline GetSpline(int index)
    {
        // Indexes past the end give null instead of throwing.
        if(Splines.Length <= index)
        {
            return null;
        }
        return Splines[index];
    }
}
