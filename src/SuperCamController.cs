/*
 * Drives a camera rig from a SuperCamSequence at a normalized time, covering position, look
 * target, roll and field of view. Each of these comes from the sequence's curve groups, blended
 * from the previous camera's start values and, when an idle sequence follows, toward that
 * sequence. Position and look are also pulled toward the average positions of player and opponent
 * objects and then offset additively. Setters apply the results, record them as Last values, and
 * during an interrupt blend lerp from a snapshot of those values. After applying, the update
 * advances the interrupt timer and adds any shake offset.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[ExecuteInEditMode]
public class SuperCamController : MonoBehaviour
{
    /// <summary>
    /// Finds the child camera lazily if Awake has not run yet.
    /// </summary>
    public Camera Cam
    {
        get
        {
            if (_cam == null)
            {
                _cam = GetComponentInChildren<Camera>();
            }
            return _cam;
        }
    }
    public Vector3 LastLook
    {
        get { return _lastLook; }
    }
    public Vector3 LastMove
    {
        get { return _lastMove; }
    }
    public float LastRoll
    {
        get { return _lastRoll; }
    }
    public float LastFOV
    {
        get { return _lastFOV; }
    }
    public SuperCamGlobalSettings.CamSettings ActiveCamSettings { get; private set; }
    /// <summary>
    /// Divides elapsed interrupt time by the configured duration and shapes it with the curve, so
    /// 0.25 s of a 1 s blend on the default linear curve gives 0.25. It is 0 without settings or
    /// with a zero duration.
    /// </summary>
    public float InterruptBlendNorm
    {
        get
        {
            if (ActiveCamSettings == null || ActiveCamSettings.InterruptBlendTime <= float.Epsilon) { return 0f; }
            float time = _interruptBlendTime / ActiveCamSettings.InterruptBlendTime;
            if (ActiveCamSettings.InterruptBlendCurve == null) { return time; }
            return ActiveCamSettings.InterruptBlendCurve.Evaluate(time);
        }
    }

    /// <summary>
    /// Last applied values; look is stored in the camera parent's local space, and move excludes
    /// shake.
    /// </summary>
    private Vector3 _lastLook;
    private Vector3 _lastMove;
    private float _lastRoll;
    private float _lastFOV;
    /// <summary>
    /// Snapshot of the Last values taken when an interrupt blend starts, used as the blend's
    /// origin.
    /// </summary>
    private Vector3 _interruptedLook;
    private Vector3 _interruptedMove;
    private float _interruptedRoll;
    private float _interruptedFOV;

    private SuperCamSequence _loadedSequence;
    private Camera _cam;
    private Shake _shake;
    /// <summary>
    /// Aspect at the last settings lookup, so a resize fetches the settings for the new ratio.
    /// </summary>
    private float _lastAspect;
    private float _interruptBlendTime;
    private bool _interruptBlend;
    private const float DEFAULT_FOV = 45f;

    public void Awake()
    {
        _cam = GetComponentInChildren<Camera>();
        _shake = GetComponent<Shake>();
    }
    /// <summary>
    /// Takes seconds, divides by the sequence duration and forwards the normalized value; the
    /// sequence is looked up once and then cached.
    /// </summary>
    public void UpdateCamera(float currentTime)
    {
        if (_loadedSequence == null)
        {
            _loadedSequence = SuperCamUtility.FindSequence();
        }
        if (_loadedSequence)
        {
            UpdateCamera(currentTime / _loadedSequence.Duration, _loadedSequence);
        }
    }

    public void UpdateCamera(float currentTime, List<GameObject> playerObjs, List<GameObject> opponentObjs)
    {
        if (_loadedSequence == null)
        {
            _loadedSequence = SuperCamUtility.FindSequence();
        }
        if (_loadedSequence)
        {
            UpdateCamera(currentTime / _loadedSequence.Duration, _loadedSequence, playerObjs, opponentObjs);
        }
    }

    /// <summary>
    /// Converts the frame with SuperCamUtility.FrameToTime and passes the result on as the
    /// normalized value.
    /// </summary>
    public void UpdateCamera(int frame, SuperCamSequence sequence, List<GameObject> playerObjs = null, List<GameObject> opponentObjs = null)
    {
        UpdateCamera(SuperCamUtility.FrameToTime(frame), sequence, playerObjs, opponentObjs);
    }

    public void UpdateCamera(float normal, SuperCamSequence sequence, List<GameObject> playerObjs = null, List<GameObject> opponentObjs = null)
    {
        // Checks the field, not Cam, so nothing happens until Awake or a read of Cam has filled
        // it.
        if (_cam == null)
        {
            return;
        }
        if (ActiveCamSettings == null || _lastAspect != _cam.aspect)
        {
            ActiveCamSettings = SuperCamUtility.GetCurrentGlobalSettings();
            _lastAspect = _cam.aspect;
        }
        if (ActiveCamSettings == null)
        {
            Debug.LogError("Cannot update the camera controller without global settings! Make sure there are settings for on the super cam GO and for this ratio.");
            return;
        }
        if (sequence != null)
        {
            normal = Mathf.Clamp01(normal);
            // t is elapsed seconds in this sequence; the channel helpers divide it back by each
            // sequence's own duration.
            float t = sequence.Duration * normal;
            Vector3 moveStart = SuperCamUtility.GetLastCameraStartPosition(sequence, normal);
            Vector3 lookStart = SuperCamUtility.GetLastCameraStartLook(sequence, normal);
            float fovStart = SuperCamUtility.GetLastCameraStartFOV(sequence, normal);
            float rollStart = SuperCamUtility.GetLastCameraStartRoll(sequence, normal);
            SuperCamSequence nextSeq = SuperCamUtility.GetIdleSequence(sequence);

            // Move is built in order: base curves blended with start and idle values, then pulled
            // toward targets, then offset.
            Vector3 localMove = GetCurrentMove(sequence, nextSeq, moveStart, t);
            // Blend the targets on top of the current local move
            Vector3 playerBlend = sequence.PlayerMoveBlendGroup.EvaluateToVector3(normal, sequence.Duration);
            Vector3 opponentBlend = sequence.OpponentMoveBlendGroup.EvaluateToVector3(normal, sequence.Duration);
            localMove = BlendToTargets(playerObjs, opponentObjs, playerBlend, opponentBlend, localMove, t);
            // Add an additive offset at the end
            localMove += sequence.AddMoveGroup.EvaluateToVector3(normal, sequence.Duration);

            Vector3 localLook = GetCurrentLook(sequence, nextSeq, lookStart, t);
            // Blend the targets on top of the current local look
            Vector3 playerLookBlend = sequence.PlayerInterestBlendGroup.EvaluateToVector3(normal, sequence.Duration);
            Vector3 opponentLookBlend = sequence.OpponentInterestBlendGroup.EvaluateToVector3(normal, sequence.Duration);
            localLook = BlendToTargets(playerObjs, opponentObjs, playerLookBlend, opponentLookBlend, localLook, t);
            // Add an additive offset at the end
            localLook += sequence.AddInterestGroup.EvaluateToVector3(normal, sequence.Duration);

            float roll = GetCurrentRoll(sequence, nextSeq, rollStart, t);
            float FOV = GetCurrentFOV(sequence, nextSeq, fovStart, t);
            bool bUseGlobal = SuperCamManager.Instance != null && SuperCamManager.Instance.UseGlobalSettings;
            // The ratio's FOV offset applies only in menu runs with the manager's global settings
            // enabled.
            if (Setup.fromMenu && bUseGlobal)
            {
                FOV += ActiveCamSettings.FOVOffset;
            }
            // A channel containing NaN is skipped and keeps its previous value.
            if (!float.IsNaN(localMove.x) && !float.IsNaN(localMove.y) && !float.IsNaN(localMove.z))
            {
                SetMove(localMove);
            }
            if (!float.IsNaN(localLook.x) && !float.IsNaN(localLook.y) && !float.IsNaN(localLook.z))
            {
                SetLocalLook(localLook);
            }
            if (!float.IsNaN(roll))
            {
                SetRoll(roll);
            }
            if (!float.IsNaN(FOV))
            {
                SetFOV(FOV);
            }
        }
        // These run even without a sequence, so an interrupt keeps timing and shake still applies.
        UpdateInterruptBlendTime();
        UpdateShake();
    }

    public void UpdateSimpleCamera(float normal, SuperCamSequence sequence)
    {
        // Does nothing unless shaking, and then updates position only.
        if (_shake != null && _shake.IsShaking())
        {
            if (sequence != null)
            {
                normal = Mathf.Clamp01(normal);
                // Using the full duration evaluates this sequence's move curves at their end, at
                // normal 1.
                float t = sequence.Duration;
                Vector3 moveStart = SuperCamUtility.GetLastCameraStartPosition(sequence, normal);
                SuperCamSequence nextSeq = SuperCamUtility.GetIdleSequence(sequence);

                Vector3 localMove = GetCurrentMove(sequence, nextSeq, moveStart, t);
                if (!float.IsNaN(localMove.x) && !float.IsNaN(localMove.y) && !float.IsNaN(localMove.z))
                {
                    SetMove(localMove);
                }
            }
            UpdateInterruptBlendTime();
            UpdateShake();
        }
    }

    public void SetFOV(float fov)
    {
        // Non-positive values are ignored. With an interrupt active, a snapshot of 60, a target of
        // 40 and a norm of 0.25 give 55.
        if (fov <= 0) { return; }
        if (_interruptBlend)
        {
            fov = Mathf.Lerp(_interruptedFOV, fov, InterruptBlendNorm);
        }
        Cam.fieldOfView = fov;
        _lastFOV = fov;
    }
    public void SetRoll(float roll)
    {
        if (_interruptBlend)
        {
            roll = Mathf.Lerp(_interruptedRoll, roll, InterruptBlendNorm);
        }
        // Roll is written to this transform's local z Euler angle, keeping x and y.
        Vector3 rot = transform.localEulerAngles;
        rot.z = roll;
        transform.localEulerAngles = rot;
        _lastRoll = roll;
    }

    public void SetLocalLook(Vector3 localPoint)
    {
        if (_cam == null)
        {
            return;
        }
        // Converts from the camera parent's local space to world space before applying.
        SetWorldLook(SuperCamUtility.GetContainerWorld(_cam.transform.parent, localPoint));
    }

    public void SetWorldLook(Vector3 worldPoint)
    {
        if (_cam == null)
        {
            return;
        }
        if (_interruptBlend)
        {
            // The snapshot is local, so it is converted with the current parent transform before
            // the world-space blend.
            Vector3 interruptedWorld = SuperCamUtility.GetContainerWorld(_cam.transform.parent, _interruptedLook);
            worldPoint = BlendVector3(interruptedWorld, worldPoint, InterruptBlendNorm * Vector3.one);
        }
        transform.LookAt(worldPoint);
        // Stored back in local form so that a later snapshot stays relative to the parent.
        _lastLook = SuperCamUtility.GetContainerLocal(_cam.transform.parent, worldPoint);
    }

    public void SetMove(Vector3 move)
    {
        if (_interruptBlend)
        {
            move = BlendVector3(_interruptedMove, move, InterruptBlendNorm * Vector3.one);
        }
        // _lastMove is the value before shake, because UpdateShake adds its offset to the
        // transform afterward.
        transform.localPosition = move;
        _lastMove = move;
    }

    public Vector3 GetCurrentMove(SuperCamSequence currentSeq, SuperCamSequence nextSeq, Vector3 moveStart, float t)
    {
        if (currentSeq == null)
        {
            Debug.LogError("Move Blend error! Missing currentSeq!");
            return Vector3.zero;
        }
        // Without a next sequence, start is lerped per axis toward moveStart by the start blend
        // weights; start.x 0, moveStart.x 10 and weight 0.3 give 3.
        float normal = t / currentSeq.Duration;
        Vector3 start = currentSeq.MoveGroup.EvaluateToVector3(normal, currentSeq.Duration);
        Vector3 blend = currentSeq.StartMoveBlendGroup.EvaluateToVector3(normal, currentSeq.Duration);
        if (nextSeq != null)
        {
            //We have a next cam! Need to blend between it too.
            float normal2 = t / nextSeq.Duration;
            // The next sequence is sampled at the same elapsed seconds, normalized by its own
            // duration, and weighted by this sequence's anchor blend curves.
            Vector3 anchorBlend = currentSeq.MoveBlendGroup.EvaluateToVector3(normal, currentSeq.Duration);
            Vector3 nextPos = nextSeq.MoveGroup.EvaluateToVector3(normal2, nextSeq.Duration);
            return BlendToTwoEndpoints(start, nextPos, moveStart, anchorBlend, blend);
        }
        return BlendVector3(start, moveStart, blend);
    }

    public Vector3 GetCurrentLook(SuperCamSequence currentSeq, SuperCamSequence nextSeq, Vector3 lookStart, float t)
    {
        if (currentSeq == null)
        {
            Debug.LogError("Look Blend error! Missing currentSeq!");
            return Vector3.zero;
        }
        // Uses the same scheme as GetCurrentMove with the look groups.
        float normal = t / currentSeq.Duration;
        Vector3 start = currentSeq.LookGroup.EvaluateToVector3(normal, currentSeq.Duration);
        Vector3 blend = currentSeq.StartLookBlendGroup.EvaluateToVector3(normal, currentSeq.Duration);
        if (nextSeq != null)
        {
            //We have a next cam! Need to blend between it too.
            float normal2 = t / nextSeq.Duration;
            Vector3 anchorBlend = currentSeq.LookBlendGroup.EvaluateToVector3(normal, currentSeq.Duration);
            Vector3 nextLook = nextSeq.LookGroup.EvaluateToVector3(normal2, nextSeq.Duration);
            return BlendToTwoEndpoints(start, nextLook, lookStart, anchorBlend, blend);
        }
        return BlendVector3(start, lookStart, blend);
    }

    public float GetCurrentRoll(SuperCamSequence currentSeq, SuperCamSequence nextSeq, float rollStart, float t)
    {
        if (currentSeq == null)
        {
            Debug.LogError("Roll Blend error! Missing currentSeq!");
            return 0f;
        }
        // Only the x components of the roll groups are used; rollStart is packed into x for the
        // shared blend.
        float normal = t / currentSeq.Duration;
        Vector3 start = currentSeq.RollGroup.EvaluateToVector3(normal, currentSeq.Duration);
        Vector3 blend = currentSeq.StartRollBlendGroup.EvaluateToVector3(normal, currentSeq.Duration);

        if (nextSeq != null)
        {
            //We have a next cam! Need to blend between it too.
            float normal2 = t / nextSeq.Duration;
            Vector3 anchorBlend = currentSeq.RollBlendGroup.EvaluateToVector3(normal, currentSeq.Duration);
            Vector3 nextLook = nextSeq.RollGroup.EvaluateToVector3(normal2, nextSeq.Duration);
            return BlendToTwoEndpoints(start, nextLook, new Vector3(rollStart, 0), anchorBlend, blend).x;
        }
        else
        {
            return Mathf.Lerp(start.x, rollStart, blend.x);
        }
    }

    public float GetCurrentFOV(SuperCamSequence currentSeq, SuperCamSequence nextSeq, float FOVStart, float t)
    {
        if (currentSeq == null)
        {
            Debug.LogError("FOV Blend error! Missing currentSeq!");
            // Returns 45 degrees when no sequence is given.
            return DEFAULT_FOV;
        }
        // Uses the same scheme as roll, reading the FOV from x.
        float normal = t / currentSeq.Duration;
        Vector3 start = currentSeq.FOVGroup.EvaluateToVector3(normal, currentSeq.Duration);
        Vector3 blend = currentSeq.StartFOVBlendGroup.EvaluateToVector3(normal, currentSeq.Duration);

        if (nextSeq != null)
        {
            //We have a next cam! Need to blend between it too.
            float normal2 = t / nextSeq.Duration;
            Vector3 anchorBlend = currentSeq.FOVBlendGroup.EvaluateToVector3(normal, currentSeq.Duration);
            Vector3 nextLook = nextSeq.FOVGroup.EvaluateToVector3(normal2, nextSeq.Duration);
            return BlendToTwoEndpoints(start, nextLook, new Vector3(FOVStart, 0), anchorBlend, blend).x;
        }
        else
        {
            return Mathf.Lerp(start.x, FOVStart, blend.x);
        }
    }

    public Vector3 BlendToTargets(List<GameObject> playerObjs, List<GameObject> opponentObjs, Vector3 playerBlend, Vector3 opponentBlend, Vector3 start, float t)
    {
        Vector3 containerPlayerPos, containerOpponentPos;
        Vector3 playerEnd = start;
        Vector3 opponentEnd = start;
        Vector3 playerMove = start;
        Vector3 opponentMove = start;
        // Each side's result is start lerped per axis toward the average of that side's non-null
        // objects, converted into the camera parent's space.
        if (playerObjs != null && playerObjs.Count > 0)
        {
            // Find the average world position for players
            playerEnd = GetAverageWorldPosition(playerObjs);
            // Convert to local then blend
            containerPlayerPos = SuperCamUtility.GetContainerLocal(_cam.transform.parent, playerEnd);
            playerMove = BlendVector3(start, containerPlayerPos, playerBlend);
        }
        if (opponentObjs != null && opponentObjs.Count > 0)
        {
            // Find the average world position for opponents
            opponentEnd = GetAverageWorldPosition(opponentObjs);
            // Convert to local then blend
            containerOpponentPos = SuperCamUtility.GetContainerLocal(_cam.transform.parent, opponentEnd);
            opponentMove = BlendVector3(start, containerOpponentPos, opponentBlend);
        }

        // With no weight on either side, the targets are ignored.
        if (playerBlend.magnitude + opponentBlend.magnitude < float.Epsilon)
        {
            return start;
        }

        float totalX = playerBlend.x + opponentBlend.x;
        float totalY = playerBlend.y + opponentBlend.y;
        float totalZ = playerBlend.z + opponentBlend.z;

        // Each axis mixes the two results by the opponent's share of the weight: player 0.2 and
        // opponent 0.6 give 0.75 toward the opponent result. A side with no objects still counts
        // its weight, which pulls toward start.
        float normalizedX = totalX > 0 ? opponentBlend.x / totalX : 0f;
        float normalizedY = totalY > 0 ? opponentBlend.y / totalY : 0f;
        float normalizedZ = totalZ > 0 ? opponentBlend.z / totalZ : 0f;

        return BlendVector3(playerMove, opponentMove, new Vector3(normalizedX, normalizedY, normalizedZ));
    }

    public void StartInterruptBlend()
    {
        // Snapshots the current Last values so the setters blend from them toward new targets.
        _interruptBlendTime = 0f;
        _interruptBlend = true;
        UpdateInterruptedValues();
    }

    public void StopInterruptBlend()
    {
        // Also refreshes the snapshot, though the snapshot is not read while the blend is off.
        _interruptBlendTime = 0f;
        _interruptBlend = false;
        UpdateInterruptedValues();
    }

    private void UpdateInterruptedValues()
    {
        _interruptedFOV = _lastFOV;
        _interruptedRoll = _lastRoll;
        _interruptedLook = _lastLook;
        _interruptedMove = _lastMove;
    }

    private void UpdateInterruptBlendTime()
    {
        if (!_interruptBlend) { return; }

        // The timer advances after the setters have run, so the first update after a start uses
        // norm 0 and shows exactly the snapshot. The blend ends on the update after the timer
        // reaches the duration, and a zero duration ends it on the next update.
        if (_interruptBlendTime + float.Epsilon >= ActiveCamSettings.InterruptBlendTime)
        {
            StopInterruptBlend();
        }
        else
        {
            // Clamped so the elapsed ratio never exceeds 1 before the stop check.
            _interruptBlendTime = Mathf.Clamp(_interruptBlendTime + Time.deltaTime, 0f, ActiveCamSettings.InterruptBlendTime);
        }
    }

    private void UpdateShake()
    {
        if (_shake != null && _shake.IsShaking())
        {
            // Added on top of the local position already set this update.
            transform.localPosition += _shake.finalPos;
        }
    }

    private Vector3 BlendToTwoEndpoints(Vector3 start, Vector3 finalA, Vector3 finalB, Vector3 blendA, Vector3 blendB)
    {
        // Both endpoints are first blended from start by their own weights.
        finalA = BlendVector3(start, finalA, blendA);
        finalB = BlendVector3(start, finalB, blendB);

        if (blendB.magnitude < float.Epsilon)
        {
            // finalA is already start blended toward A, so it is returned as is.
            return finalA;
        }

        // Per axis, the result mixes the two by B's share of the total weight, so A 0.5 and B 0.5
        // give an even mix; an axis whose total is 0 keeps the A result.
        float totalX = blendB.x + blendA.x;
        float totalY = blendB.y + blendA.y;
        float totalZ = blendB.z + blendA.z;

        float normalizedX = totalX > 0 ? blendB.x / totalX : 0f;
        float normalizedY = totalY > 0 ? blendB.y / totalY : 0f;
        float normalizedZ = totalZ > 0 ? blendB.z / totalZ : 0f;

        return BlendVector3(finalA, finalB, new Vector3(normalizedX, normalizedY, normalizedZ));
    }

    private Vector3 BlendVector3(Vector3 a, Vector3 b, Vector3 t)
    {
        // Mathf.Lerp clamps each weight to 0..1.
        float valX = Mathf.Lerp(a.x, b.x, t.x);
        float valY = Mathf.Lerp(a.y, b.y, t.y);
        float valZ = Mathf.Lerp(a.z, b.z, t.z);
        return new Vector3(valX, valY, valZ);
    }

    private Vector3 GetAverageWorldPosition(List<GameObject> objs)
    {
        if (objs == null)
        {
            return Vector3.zero;
        }
        int count = 0;
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < objs.Count; i++)
        {
            GameObject obj = objs[i];
            // Unity's overloaded null check also skips destroyed objects.
            if (obj == null)
            {
                continue;
            }
            count++;
            sum += obj.transform.position;
        }
        // An empty or all-null list gives the origin.
        if (count == 0)
        {
            return Vector3.zero;
        }
        return sum / count;
    }
}
