using System.Collections;
using UnityEngine;

namespace BELNEZA.Keystone
{
	public static class AnimatorExtension
	{
		/// Samples an animation on a animation component
		public static void SampleAtTime(this UnityEngine.Animation anim, string id, float time)
		{
			AnimationClip clip = anim.GetClip(id);
			// An unknown clip id is ignored, which keeps the indexer below from being used with a
			// missing state.
			if(clip == null)
				return;
		      
			anim[id].time = time;
			anim[id].enabled = true;
			anim[id].weight = 1.0f;
			anim.Sample();
			anim[id].enabled = false;
		}
        
        /// <summary>
        /// Only sets the boolean if the animator is active
        /// </summary>
        public static void SetBoolIgnore(this Animator animator, string id, bool value)
        {
            // Only the object's own active flag is checked; an inactive parent still lets the call
            // through.
            if (animator.enabled == false 
                || animator.gameObject.activeSelf == false)
                return;

            animator.SetBool(id, value);
        }
        
        /// <summary>
        /// Only sets the trigger if the animator is active
        /// </summary>
        public static void SetTriggerIgnore(this Animator animator, string id)
        {
            if (animator.enabled == false 
                || animator.gameObject.activeSelf == false)
                return;

            animator.SetTrigger(id);
        }
        
        /// <summary>
        /// Trigger an animator state then wait for it to finish; triggers the callback upon finishing.
        /// NOTE: avoid using this func when the animator is deactivated as it might never trigger the callback
        /// </summary>
        public static IEnumerator TriggerWithCallback(this Animator animator, string stateName, System.Action onComplete)
        {
        	animator.SetTrigger(stateName);

        	// Waits first for the state to be entered, then for it to be left, so the callback
        	// marks the end of the state; if the state is never entered, this loop never ends.
        	while(animator.GetCurrentAnimatorStateInfo(0).IsName(stateName) == false)
        		yield return null;

        	while(animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        		yield return null;

        	if(onComplete != null)
        		onComplete();
        }
        
        /// <summary>
        /// Trigger an animator state then wait for it to finish; triggers the callback upon finishing.
        /// Timeouts the set trigger after its length has passed
        /// </summary>
        public static IEnumerator TriggerWithTimeout(this Animator animator, string stateName, System.Action onComplete)
        {
        	animator.SetTrigger(stateName);
        
        	// The trigger is applied on the animator's next update, so one frame is waited and the
        	// length is read from the state being entered.
        	yield return null;
        	AnimatorStateInfo info = animator.IsInTransition(0) ? animator.GetNextAnimatorStateInfo(0) : animator.GetCurrentAnimatorStateInfo(0);
        	float seconds = info.length;
        	yield return new WaitForSeconds(seconds);
        
        	if(onComplete != null)
        		onComplete();
        }
        
		/// <summary>
        /// Trigger an animator state then wait for it to finish; triggers the callback upon finishing
        /// </summary>
        public static IEnumerator SetBoolWithCallback(this Animator animator, string stateName, bool set, System.Action onComplete)
        {
        	animator.SetBool(stateName, set);
        
        	// Expects the bool's name to match a state name in layer 0; otherwise the first loop
        	// never ends.
        	while(animator.GetCurrentAnimatorStateInfo(0).IsName(stateName) == false)
        		yield return null;
        
        	while(animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        		yield return null;
        
        	if(onComplete != null)
        		onComplete();
        }
        
        /// <summary>
        /// Trigger an animator state then wait for x seconds; triggers the callback upon finishing
        /// </summary>
        public static IEnumerator SetBoolForTime(this Animator animator, string stateName, float seconds, System.Action onComplete)
        {
        	// The bool stays true for the given seconds of scaled time and is then cleared, before
        	// the callback runs.
        	animator.SetBool(stateName, true);
        
        	yield return new WaitForSeconds(seconds);
        	animator.SetBool(stateName, false);
        
        	if(onComplete != null)
        		onComplete();
        }

        /// <summary>
        /// Tries to play an animation, then triggers the callback once the animation clip has completed.
        /// WARNING: Will not wait if the animation is not a Legacy animation (meaning it's playing a mecanim animation clip) or does not have the correct wrap mode (DEFAULT, ONCE or CLAMP)
        /// </summary>
		public static IEnumerator PlayWithCallback(this Animation animation, string name, System.Action onComplete)
		{
            // An invalid animation still runs the callback at once, so callers always receive it.
            if (IsAnimationValid(animation, name) == false)
            {
                if (onComplete != null)
                    onComplete();

                yield break;
            }

            animation.Play(name);

            // Polled once per frame; a looping clip never stops, which is why such clips are
            // rejected as invalid.
            while (animation.IsPlaying(name))
                yield return null;

            if (onComplete != null)
                onComplete();
		}

        /// <summary>
        /// Tries to play an animation, then triggers the callback once the animation clip has completed.
        /// WARNING: Will not wait if the animation is not a Legacy animation (meaning it's playing a mecanim animation clip) or does not have the correct wrap mode (DEFAULT, ONCE or CLAMP)
        /// </summary>
        public static IEnumerator PlayWithCallback(this Animation animation, System.Action onComplete)
        {
            if (IsAnimationValid(animation) == false)
            {
                if (onComplete != null)
                    onComplete();

                yield break;
            }

            animation.Play();

            while (animation.isPlaying)
                yield return null;

            if (onComplete != null)
                onComplete();
        }

        /// <summary>
        /// returns false if there is no clip or the wrap mode isn't DEFAULT, ONCE or CLAMP
        /// </summary>
        static bool IsAnimationValid(Animation animation, string clipName = null)
        {
            if (animation == null)
                return false;

            // Without a name the default clip is checked; with a name, the clip with that name is
            // checked instead.
            AnimationClip clip = animation.clip;
            if (!string.IsNullOrEmpty(clipName))
                clip = animation.GetClip(clipName);
            
            if (clip == null)
                return false;
            
            // Only Default and Once are accepted; any other wrap mode returns false.
            if (clip.wrapMode != WrapMode.Default 
                && clip.wrapMode != WrapMode.Once)
                return false;

            return true;
        }
	}
}
