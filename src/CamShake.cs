/*
 * Shakes Target with random offsets whose size decays each frame. ApplyShake stops any running
 * shake, records the position and starts ShakeRoutine, which writes an offset into _currentShake
 * every frame. LateUpdate adds that offset to Target.position and clears it, so the offsets pile
 * up on the position. When the time runs out, the routine subtracts the last offset.
 */
using UnityEngine;
using System;
using System.Collections;

public class CamShake : MonoBehaviour {
    public Transform Target;
    public float Duration;
    public float Amp;
    public float Decay;

    Vector3 _initialPosition;

    public Vector3 ShakeStrength = Vector3.one;

    Vector3 _currentShake;
    Vector3 _lastShake = Vector3.zero;

    public void ApplyShake() {
        ApplyShake(Duration, Amp, Decay);
    }

    public void ApplyShake(float duration, float amp, float decay) {
        StopAllCoroutines();
        _initialPosition = Target.position;
        StartCoroutine(ShakeRoutine(duration, amp, decay));
    }

    public void StopAll() {
        StopAllCoroutines();
    }

    void LateUpdate() {
        Target.position += _currentShake;
        _currentShake = Vector3.zero;
    }

    IEnumerator ShakeRoutine(float duration, float amp, float decay) {
        float timer = 0.0f;
        while(timer < duration) {
            Vector3 rndm = UnityEngine.Random.insideUnitSphere;
            // Each axis is scaled by the matching component of Target.forward. For example, with
            // forward (0,0,1) only z moves.
            _currentShake = new Vector3(rndm.x * ShakeStrength.x * Target.forward.x, 
                                        rndm.y * ShakeStrength.y * Target.forward.y,
                                        rndm.z * ShakeStrength.z * Target.forward.z) * amp;

            _lastShake = _currentShake;

            timer += Time.deltaTime;
            // amp is multiplied by decay every frame. For example, with decay 0.9, amp goes 1,
            // 0.9, 0.81. The clamp keeps it from going negative.
            amp = Mathf.Clamp(amp * decay, 0.0f, int.MaxValue);
            yield return null;
        }
        _currentShake = Vector3.zero;

        Target.position -= _lastShake;
    }

    void OnDestroy() {
        StopAllCoroutines();
    }
}
