/*
 * Forwards Unity animator state callbacks for enter, exit, update and IK to registered listeners
 * as StateEvent objects that carry the animator, state info, layer index and event kind. Listeners
 * subscribe with RegisterForEvents and leave with UnRegisterForEvents.
 */
using UnityEngine;

public class HailAnimatorStateBehaviour : StateMachineBehaviour
{
	public string State;

	public class StateEvent
	{
		public Animator Anim;

		public AnimatorStateInfo Info;

		public int Layer;

		public StateEventTypes EventType;
	}

	public enum StateEventTypes
	{
		ENTER,
		EXIT,
		MOVE,
		UPDATE,
		IK
	}

	public delegate void StateDel(StateEvent e);

	private event StateDel _onEvent;

	public void RegisterForEvents(StateDel d)
	{
		// Removing first means registering the same delegate twice leaves one subscription, so it
		// is not invoked twice per callback.
		_onEvent -= d;
		_onEvent += d;
	}

	public void UnRegisterForEvents(StateDel d)
	{
		_onEvent -= d;
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Post(StateEventTypes.ENTER, animator, stateInfo, layerIndex);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Post(StateEventTypes.EXIT, animator, stateInfo, layerIndex);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Post(StateEventTypes.UPDATE, animator, stateInfo, layerIndex);
	}

	public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Post(StateEventTypes.IK, animator, stateInfo, layerIndex);
	}

	private void Post(StateEventTypes t, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// A StateEvent is allocated only when someone is listening.
		if (this._onEvent != null)
		{
			StateEvent stateEvent = new StateEvent();
			stateEvent.Anim = animator;
			stateEvent.EventType = t;
			stateEvent.Info = stateInfo;
			stateEvent.Layer = layerIndex;
			this._onEvent(stateEvent);
		}
	}
}
