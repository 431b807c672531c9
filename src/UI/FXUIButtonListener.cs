/*
 * Plays particle 0 on every event, and again on button up.
 */
namespace UI {
public class FXUIButtonListener : FXUIListener
{
	override public void OnFXEvent(FXEventType type)
	{
		base.OnFXEvent (type);
		if(type == FXEventType.BUTTON_UP)
		{
			_fxController.PlayParticle(0);
		}
	}
}
}
