/*
 * Plays the "Train_Loop" state once on the sibling Animator and pauses it at the end by setting
 * the speed to 0. Its audio event plays once when the animation passes 30% of its length. After a
 * random wait of 5 to randomizeTimeBetweenAnim seconds, the state replays.
 */
using UnityEngine;

[System.Serializable]
public class SimpleAnimationPlayback : MonoBehaviour {

    private Animator ac = null;
    public AudioEvent ev = null;
    public float randomizeTime = 0;
    public float randomizeTimeBetweenAnim = 15.0f;
    private float delayTimer = 0.0f;

    private bool audioPlayed = false;

    void Start()
    {
        ac = GetComponent<Animator>();
        Play();
    }

    void Play()
    {
        audioPlayed = false;
        int idleAnimHash = Animator.StringToHash("Train_Loop");
        ac.Play(idleAnimHash, 0, 0.0f);
        ac.speed = 1.0f;
        // Overwrites the serialized randomizeTime on every play, so the inspector value of that
        // field is never used.
        randomizeTime = Random.Range(5.0f, randomizeTimeBetweenAnim);
    }

    void Update()
    {
        // A speed above 0.1 marks the playing phase; the speed is set to 0 at the end, so the else
        // branch counts the wait until Play runs again.
        if (ac.speed > 0.1f)
        {
            float currentTime = ac.GetCurrentAnimatorStateInfo(0).normalizedTime;

            if (currentTime >= 1)
            {
                ac.playbackTime = 0;
                ac.speed = 0.0f;
            }
            if (currentTime >= 0.3f && !audioPlayed)
            {
                audioPlayed = true;
                AudioManager.Instance.PlayUI(ev, false, null, true);
            }
        }
        else
        {
            delayTimer += Time.deltaTime;
            if(delayTimer >= randomizeTime)
            {
                delayTimer = 0.0f;
                Play();
            }
        }
    }
}
