using UnityEngine;

//- This class will calculate a arbitrary Shake that is
//- Based on a starting amplitude and will decay
//- Over time to 0.  This allows for the object
//- To shake in any way the developer wants
[ExecuteInEditMode]
public class Shake : MonoBehaviour
{

    //- Amplitude to be used as a multiplier in Vector3
    private Vector3 shakeAmplitude = new Vector3(0.1f,  0.1f,  0.1f);
    public Vector3 finalPos       = Vector3.zero;

    private Vector3 shakeOffset   = Vector3.zero;
    private Vector3 srcPos        = Vector3.zero;

    public float numShakes          = 0.0f;
    public float decayRate          = 0.5f;
    public float currentDecay       = 1.0f;
    public int   currentShake       = 0;

    private bool findNewPoint       = true;

    public bool squarePercent       = false;
    public bool returnToCentre      = false;

    public float lastTimeSinceStartup = 0;
    public float timeBetweenCycles = 0;
    public float timeSinceLastCycle = 0;
    public float speed             = 5;	//in revolutions per second

    public bool normalizeShake      = true;
    public bool decayTime           = true;
    public float decayTimeFactor    = 0.1f;

    public float timeScale          = 1;

    enum ShakeState
    {
        IDLE,
        SHAKE
    }

    ShakeState currentState = ShakeState.IDLE;

    //- Determines whether the transform is shaking or not
    public bool IsShaking()
    {
        if (currentState != ShakeState.IDLE) return true;

        return false;
    }

    //- During each cycle this method will calculate
    //- a floating point between 0 and 1 and it will
    //- use this value to calculate a new arbitrary
    //- point between the last position and the next calculated
    //- position.  if the bool squarePercent is true, it will
    //- use Percent * Percent and smoothly lerp to the new position.
    //- This will create a much smoother transition than just a 
    //- straight lerp
    void LateUpdate()
    {
        switch (currentState)
        {
            case ShakeState.IDLE:
                break;
            case ShakeState.SHAKE:
                {

                    // Ratio of elapsed real time to one 30fps frame; this local hides the
                    // timeScale field and is unused below.
                    float timeScale = (Time.realtimeSinceStartup - lastTimeSinceStartup) / 0.033333335f;
                    float timeInc = Time.realtimeSinceStartup - lastTimeSinceStartup;
                    timeSinceLastCycle += timeInc;
                    lastTimeSinceStartup = Time.realtimeSinceStartup;

                    // Each cycle picks one new target point; the decay factor and optionally the
                    // cycle length shrink once per cycle.
                    if (timeSinceLastCycle > timeBetweenCycles)
                    {
                        timeSinceLastCycle -= timeBetweenCycles;
                        if (decayTime)
                            timeBetweenCycles -= (timeBetweenCycles) * (1.0f - decayRate) * decayTimeFactor;
                        currentDecay *= decayRate;
                        currentShake++;
                        if (currentShake >= numShakes)
                        {
                            currentState = ShakeState.IDLE;
                            return;
                        }
                        findNewPoint = true;
                    }

	

                    if (findNewPoint)
                    {
                        findNewPoint = false;
                        srcPos = finalPos;

                        // Random point in the cube -1..1 on each axis; normalising puts it on the
                        // unit sphere so every direction has the same length.
                        shakeOffset.x = UnityEngine.Random.value * 2 - 1;
                        shakeOffset.y = UnityEngine.Random.value * 2 - 1;
                        shakeOffset.z = UnityEngine.Random.value * 2 - 1;

                        if (normalizeShake)
                        {
                            shakeOffset.Normalize();
                        }

                        shakeOffset.x *= shakeAmplitude.x * currentDecay;
                        shakeOffset.y *= shakeAmplitude.y * currentDecay;
                        shakeOffset.z *= shakeAmplitude.z * currentDecay;
                    }

                    // Fraction of the current cycle elapsed, clamped to 1 so the lerp never
                    // overshoots.
                    float currentPercentTime = timeSinceLastCycle / timeBetweenCycles;

                    if (currentPercentTime >= 1.0f)
                        currentPercentTime = 1.0f;

                    // In this mode the first half of the cycle moves out to the offset and the
                    // second half moves back toward srcPos.
                    if (returnToCentre)
                    {
                        if (currentPercentTime > 0.5f)
                        {
                            float mappedPercent = currentPercentTime - 0.5f;  //map between 0 and 0.5
                            mappedPercent = 1.0f - (mappedPercent * 2.0f); //map from 0.5->1 to 1->0
                            if (squarePercent)
                            {
                                mappedPercent = mappedPercent * mappedPercent;
                            }
                            // As mappedPercent falls from 1 to 0 the lerp goes back toward srcPos,
                            // the position at the start of the cycle.
                            finalPos = Vector3.Lerp(srcPos, shakeOffset, mappedPercent);
                        }
                        else
                        {
                            float mappedPercent = currentPercentTime * 2.0f;	//map between 0 and 0.5 to between 0 and 1
                            if (squarePercent)
                            {
                                mappedPercent = mappedPercent * mappedPercent;
                            }
                            finalPos = Vector3.Lerp(srcPos, shakeOffset, mappedPercent);
                        }
                    }
                    else
                    {
                        if (squarePercent)
                        {
                            currentPercentTime = currentPercentTime * currentPercentTime;
                        }
                        finalPos = Vector3.Lerp(srcPos, shakeOffset, currentPercentTime);
                    }

                    break;
                }
        }
    }


    public void StopShake()
    {
        currentState = ShakeState.IDLE;
    }

    //- This method will allow the calling class to start and configure
    //- this shake class
    public void ApplyShake(float totalShakes, float decay, float shakeSpeed, Vector3 amplitude)
    {
        shakeAmplitude = amplitude;
        currentShake = 0;
        currentDecay = 1;
        findNewPoint = true;

        numShakes = totalShakes;
        decayRate = decay;
        speed = shakeSpeed;

        shakeOffset = amplitude;
        currentState = ShakeState.SHAKE;

        // Each cycle goes out and back, so halving keeps the same number of visible swings.
        if (returnToCentre)
        {
            numShakes /= 2;
        }

        lastTimeSinceStartup = Time.realtimeSinceStartup;
        timeSinceLastCycle = 0;
        // With speed 5 this gives 360 / 5 * 0.0333 = 2.4 seconds per cycle; higher speed means
        // shorter cycles.
        timeBetweenCycles = 360.0f / (speed) * 0.033333335f;     //if running at 30fps, this will equivalent of setting timeBetweenCycles to snap-framrate.  Thus you can effect the Speed in revolutions per second
        timeBetweenCycles *= timeScale;
    }

}
