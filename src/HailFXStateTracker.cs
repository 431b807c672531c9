/*
 * Shows short pulse effects on this object for the highlight and hit states, and also plays
 * one-off hit and custom effects. Play switches the state, stops the previous effect when the
 * state changes, loads the state's prefab unless that effect is already held, and arms a
 * countdown. FixedUpdate counts physics steps and calls Stop after two of them, which clears the
 * state. Setup picks the team's hit prefab, so it must run before Play to take effect.
 */
using static BELNEZA.AssetManager;
using UnityEngine;


public class HailFXStateTracker : MonoBehaviour
{
    public enum FXStateType
    {
        UNKNOWN,
        HIGHLIGHT,
        HIT
    }

    private FX currentFX;
    private FXStateType currentStateType;
    private int currentTime;
    private bool _enabled = false;
    private string hitPrefab = "ec_pulse_blue_default";
    private string highlightPrefab = "ec_pulse_white_default";

    public void Awake()
    {
        this.currentTime = 0;
    }

    public void Setup(int team)
    {
        // Only team 1 switches to the red pulse; any other value keeps blue.
        if(team == 1)
        {
            this.hitPrefab = "ec_pulse_red_default";
        }
    }

    public void OnDestroy()
    {
        if(this.currentFX != null)
        {
            this.currentFX.loop = false;
            this.currentFX.Stop();
        }
    }

    public void PlayCustomHit(string prefab, bool loop, out FX fx)
    {
        // The returned effect is not stored in currentFX, so Stop and FixedUpdate never end it; fx
        // stays null if loading fails.
        fx = FXManager.Instance.LoadFX(prefab, this.gameObject, AssetStorage.TEMPORARY, true);
        if(fx == null)
        {
            return;
        }

        fx.loop = loop;
        fx.Play();
    }

    public void PlayRealHit(int slot)
    {
        string prefab = "ec_hit_small_default";
        // Slot 0 uses the team1 variant, and any other slot uses the default small hit; this
        // effect is not tracked either.
        if(slot == 0)
        {
            prefab = "ec_hit_small_team1";
        }

        FX hit = FXManager.Instance.LoadFX(prefab, this.gameObject, AssetStorage.TEMPORARY, false);
        if(hit)
        {
            hit.loop = false;
            hit.Play();
        }
    }

    public void Play(FXStateType s, int val = 0)
    {
        // Both branches set stopFirst to true, so the switch below always runs; they differ only
        // in whether the previous effect is stopped first.
        bool stopFirst = false;
        if(this.currentStateType != s)
        {
            if(this.currentFX != null)
            {
                this.currentFX.loop = false;
                this.currentFX.Stop();
            }
            stopFirst = true;
        }
        else
        {
            stopFirst = true;
        }

        this.currentStateType = s;

        if(stopFirst)
        {
            switch(this.currentStateType)
            {
                case FXStateType.HIT:
                    // The effect is matched by name, so repeating the same state while its pulse
                    // is held reloads nothing and only resets the countdown.
                    if(this.currentFX == null || this.currentFX.name != this.hitPrefab)
                    {
                        this.currentFX = FXManager.Instance.LoadFX(this.hitPrefab, this.gameObject, AssetStorage.TEMPORARY, false);
                        this.currentFX.Play();
                    }

                    break;

                case FXStateType.HIGHLIGHT:
                    if (this.currentFX == null || this.currentFX.name != this.highlightPrefab)
                    {
                        this.currentFX = FXManager.Instance.LoadFX(this.highlightPrefab, this.gameObject, AssetStorage.TEMPORARY, false);
                        this.currentFX.Play();
                    }

                    break;
            }

            // Calling Play again within the window restarts the countdown, so a highlight
            // refreshed every step stays visible.
            this.currentTime = 0;
            this._enabled = true;
        }
    }

    public void Stop()
    {
        if (this.currentFX != null)
        {
            this.currentFX.loop = false;
            this.currentFX.Stop();
        }
        // With UNKNOWN stored, the next Play of any state counts as a state change.
        this.currentStateType = FXStateType.UNKNOWN;
        this.currentFX = null;
        this._enabled = false;
    }

    public void FixedUpdate()
    {
        if (this._enabled && this.currentFX != null)
        {
            this.currentTime += 1;
            // Play sets the counter to 0, the first step makes it 1, and the second makes it 2,
            // which stops the effect; at 50 steps per second that is about 0.04 s.
            if (this.currentTime >= 2)
            {
                Stop();
            }
        }
    }


}
