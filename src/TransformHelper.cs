/*
 * Animates an object's local transform every frame on two independent channels: rotation, either a
 * constant spin or a curve-driven blend between two Euler angles, and translation along a curve
 * between two local positions. Each curve channel keeps a normalized time from 0 to 1 that
 * advances by deltaTime divided by its duration and is wrapped by its LoopMode. Refresh, also run
 * by Start, resets both times and directions.
 */
using UnityEngine;

[System.Serializable]
public class TransformHelper : MonoBehaviour
{
    public enum RotationType
    {
        SIMPLE,
        FANCY
    }

    /// <summary>
    /// Wrap rules for a channel's normalized time when it reaches an end; SIMPLE rotation ignores
    /// them.
    /// </summary>
    public enum LoopMode
    {
        LOOP,
        ONCE,
        PINGPONG,
        CLAMPATEND
    }

    public bool useRotation = true;

    // Rotation-based fields
    public RotationType currentRotationType;
    public Vector3 startRotationVector = Vector3.zero;
    public Vector3 rotationRate = Vector3.zero;
    public Vector3 endRotationVector = Vector3.zero;
    /// <summary>
    /// The default curve is flat at 0, so the blend stays at the start angles until a curve with a
    /// rise is assigned.
    /// </summary>
    public AnimationCurve fancyRotationCurve = AnimationCurve.Linear(0, 0, 1, 0);
    public float RotationTime = 1;
    /// <summary>
    /// Cleared by LoopMode.ONCE to freeze the rotation time; only Refresh sets it back.
    /// </summary>
    bool updateRotationTimer = true;
    float rotationCurveTime = 0.0f;
    public LoopMode curveWrapMode;
    bool rotationTimerDirection = true;

    public bool useTranslation = true;

    // Translation-based fields
    public Vector3 startTranslation = Vector3.zero;
    public Vector3 endTranslation = Vector3.zero;
    public AnimationCurve translationCurve = AnimationCurve.Linear(0, 0, 1, 0);
    public float TranslateTime = 1;
    bool updateTranslationTimer = true;
    float translateCurveTime = 0.0f;
    public LoopMode translateWrapMode;
    bool translateTimerDirection = true;

    // Use this for initialization
    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        // Position is not set here; the next Update places it from the translation curve at time
        // 0.
        transform.localRotation = Quaternion.Euler(startRotationVector);
        updateTranslationTimer = true;
        updateRotationTimer = true;
        rotationCurveTime = 0.0f;
        translateCurveTime = 0.0f;
        rotationTimerDirection = true;
        translateTimerDirection = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (useRotation)
        {
            switch (currentRotationType)
            {
                case RotationType.SIMPLE:
                    // SIMPLE spins at rotationRate degrees per second about local axes; a rate of
                    // (0, 90, 0) gives a quarter turn per second.
                    transform.Rotate(rotationRate * Time.deltaTime);
                    break;
                case RotationType.FANCY:
                    // The pose is set from the current time before the time advances, so each
                    // frame shows the previous step's value.
                    float curveTime = fancyRotationCurve.Evaluate(rotationCurveTime);
                    Vector3 lerpR = Vector3.Lerp(startRotationVector, endRotationVector, curveTime);
                    transform.localRotation = Quaternion.Euler(lerpR);

                    if (updateRotationTimer)
                    {
                        if (rotationTimerDirection)
                        {
                            // With RotationTime 2 at 60 frames per second, each step adds about
                            // 0.0083, so the time reaches 1 after two seconds.
                            rotationCurveTime += (1.0f / RotationTime) * Time.deltaTime;
                        }
                        else
                        {
                            rotationCurveTime -= (1.0f / RotationTime) * Time.deltaTime;
                        }
                    }

                    switch (curveWrapMode)
                    {
                        case LoopMode.PINGPONG:
                            if (rotationCurveTime >= 1.0f)
                            {
                                rotationCurveTime = 1.0f;
                                // The flip happens together with the clamp, so the next frame
                                // starts moving back from exactly the end.
                                rotationTimerDirection = !rotationTimerDirection;
                            }
                            else if (rotationCurveTime <= 0.0f)
                            {
                                rotationCurveTime = 0.0f;
                                rotationTimerDirection = !rotationTimerDirection;
                            }
                            break;
                        case LoopMode.LOOP:
                            if (rotationCurveTime >= 1.0f)
                            {
                                // LOOP snaps back to 0, so the pose jumps to the curve's start on
                                // the next frame.
                                rotationCurveTime = 0.0f;
                            }
                            break;
                        case LoopMode.ONCE:
                            if (rotationCurveTime >= 1.0f)
                            {
                                // ONCE also returns to 0 and stops, which leaves the object at the
                                // curve's starting pose until Refresh.
                                rotationCurveTime = 0.0f;
                                updateRotationTimer = false;
                            }
                            break;
                        case LoopMode.CLAMPATEND:
                            if (rotationCurveTime >= 1.0f)
                            {
                                // CLAMPATEND holds at 1 while the timer keeps advancing and
                                // clamping, so the end pose stays.
                                rotationCurveTime = 1.0f;
                            }
                            break;
                    }
                    break;
            }
        }

        if (useTranslation)
        {
            float curveTime = translationCurve.Evaluate(translateCurveTime);
            Vector3 lerpR = Vector3.Lerp(startTranslation, endTranslation, curveTime);
            transform.localPosition = lerpR;

            if (updateTranslationTimer)
            {
                if (translateTimerDirection)
                {
                    translateCurveTime += (1.0f / TranslateTime) * Time.deltaTime;
                }
                else
                {
                    translateCurveTime -= (1.0f / TranslateTime) * Time.deltaTime;
                }
            }

            switch (translateWrapMode)
            {
                case LoopMode.PINGPONG:
                    if (translateCurveTime >= 1.0f)
                    {
                        translateCurveTime = 1.0f;
                        // Unlike the rotation channel, directions are set outright here, so
                        // reaching an end always sends motion away from it.
                        translateTimerDirection = false;
                    }
                    else if (translateCurveTime <= 0.0f)
                    {
                        translateCurveTime = 0.0f;
                        translateTimerDirection = true;
                    }
                    break;
                case LoopMode.LOOP:
                    if (translateCurveTime >= 1.0f)
                    {
                        translateCurveTime = 0.0f;
                    }
                    break;
                case LoopMode.ONCE:
                    if (translateCurveTime >= 1.0f)
                    {
                        translateCurveTime = 0.0f;
                        updateTranslationTimer = false;
                    }
                    break;
                case LoopMode.CLAMPATEND:
                    if (translateCurveTime >= 1.0f)
                    {
                        translateCurveTime = 1.0f;
                    }
                    break;
            }
        }

    }
}
