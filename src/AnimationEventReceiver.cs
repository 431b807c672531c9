/*
 * Forwards Animator state enter and exit callbacks to static events. Every registered
 * IAnimationEventListener receives them, whichever Animator raised them, so listeners call
 * IsEventReceiver with their own Animator to pick out the callbacks meant for them.
 */
using System;
using UnityEngine;

public class AnimationEventReceiver : StateMachineBehaviour {

    public class AnimationEventArgs
    {
        public Animator Animator;
        public AnimatorStateInfo StateInfo;
        public int LayerIndex;

        public AnimationEventArgs(Animator animator, AnimatorStateInfo state, int index)
        {
            this.Animator = animator;
            this.StateInfo = state;
            this.LayerIndex = index;
        }
    }

    public static event Action<AnimationEventArgs> OnStateStarted;
    public static event Action<AnimationEventArgs> OnStateFinished;

    /// <summary>
    /// Removing both handlers before adding them stops repeated Register calls from subscribing the
    /// same listener twice. Removing a handler that is not subscribed has no effect.
    /// </summary>
    public static void Register(IAnimationEventListener l)
    {
        AnimationEventReceiver.OnStateStarted -= l.OnStateStarted;
        AnimationEventReceiver.OnStateFinished -= l.OnStateFinished;

        AnimationEventReceiver.OnStateStarted += l.OnStateStarted;
        AnimationEventReceiver.OnStateFinished += l.OnStateFinished;
    }

    public static void Unregister(IAnimationEventListener l)
    {
        AnimationEventReceiver.OnStateStarted -= l.OnStateStarted;
        AnimationEventReceiver.OnStateFinished -= l.OnStateFinished;
    }

    /// <summary>
    /// Returns false for null args or a null Animator; otherwise it compares the raising Animator
    /// with source by reference equality.
    /// </summary>
    public static bool IsEventReceiver(Animator source, AnimationEventReceiver.AnimationEventArgs args)
    {
        if (args == null || args.Animator == null)
        {
            return false;
        }

        Animator sender = args.Animator;
        return sender == source;
    }

    /// <summary>
    /// The event args object is allocated only when at least one listener is subscribed.
    /// </summary>
    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnStateStarted != null)
        {
            OnStateStarted(new AnimationEventArgs(animator, stateInfo, layerIndex));
        }

        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnStateFinished != null)
        {
            OnStateFinished(new AnimationEventArgs(animator, stateInfo, layerIndex));
        }

        base.OnStateExit(animator, stateInfo, layerIndex);
    }
}
