/*
 * Drops its GameObject from a point ypos above the target down to the target over dropTime
 * seconds, stretching its y scale by 0.2 during the flight. When the flight ends it snaps to the
 * target, restores the original scale, invokes the callback and removes this component. Ticks
 * arrive through HailTickManager, and registration happens only when Setup.fromMenu is set.
 */
using UnityEngine;

public class QuickLerp : MonoBehaviour {
    
    Vector3 startPos = Vector3.zero;
    Vector3 targetPos = Vector3.zero;
    bool initialized = false;

    private float currentFlightTime = 0.0f;
    private System.Action cb = null;
    private float dropTime = 0.0f;
    private float randomDelay = 0.0f;
    private float delayTimer = 0.0f;

    private Vector3 originalScale;
    private Vector3 newScale;

    void Awake()
    {
        startPos = gameObject.transform.position;
        originalScale = gameObject.transform.localScale;
        newScale = originalScale;
        newScale.y += 0.2f;
    }

    public void Initialize(Vector3 target, float dT = 0.3f, float ypos = 2.0f, bool isHorde = false, System.Action callback = null)
    {
        dropTime = dT;
        cb = callback;

        targetPos = target;
        startPos = targetPos;
        startPos.y = targetPos.y + ypos;

        currentFlightTime = 0.0f;

        if (isHorde)
        {
            // Horde drops wait a random delay of up to 70% of the drop time before moving. With
            // the default 0.3 seconds, the delay falls between 0 and 0.21 seconds.
            randomDelay = Random.Range(0.0f, dT * 0.7f);
        }

        initialized = true;
		if (Setup.fromMenu) {
			HailTickManager.Instance.RegisterTickUpdate (new HailTickManager.TickUpdate (UpdateTicks));
		}
    }
    void OnDestroy()
    {
		if (Setup.fromMenu) {
			// A new delegate built from the same method and target compares equal to the
			// registered one, so this unregisters that registration.
			HailTickManager.Instance.UnregisterTickUpdate (new HailTickManager.TickUpdate (UpdateTicks));
		}
    }

    void FlightFinished()
    {
        gameObject.transform.position = targetPos;
        gameObject.transform.localScale = originalScale;

        if(cb != null)
        {
            cb();
        }

        Destroy(this);
    }

    void UpdateTicks(float dt)
    {
        if (initialized)
        {
            // A drop time of zero or less finishes on the first tick; this also keeps the division
            // below from using a zero divisor.
            if (dropTime <= Mathf.Epsilon)
            {
                FlightFinished();
                return;
            }
            gameObject.transform.localScale = newScale;

            // The position is set before the time advances. With dropTime 0.4, no delay and ticks
            // of 0.25, the first tick sits at the start, the second at 62.5% of the way, then the
            // time reaches 0.5 and FlightFinished snaps to the target. delayTimer grows after the
            // check, so a delay of 0 lets the flight time advance on the first tick.
            gameObject.transform.position = Vector3.Lerp(startPos, targetPos, currentFlightTime / dropTime);
            if (delayTimer >= randomDelay)
            {
                currentFlightTime += dt;
            }

            if (currentFlightTime >= dropTime)
            {
                FlightFinished();
            }
            delayTimer += dt;
        }
    }
}
