/// <summary>
/// Receives animator state enters and exits (see AnimationEventReceiver.Register).
/// </summary>
public interface IAnimationEventListener
{
	void OnStateStarted(AnimationEventReceiver.AnimationEventArgs args);
	void OnStateFinished(AnimationEventReceiver.AnimationEventArgs args);
}
