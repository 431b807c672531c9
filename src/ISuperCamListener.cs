/// <summary>
/// Receives the camera manager's sequence events (see SuperCamManager.RegisterForEvents).
/// </summary>
public interface ISuperCamListener
{
	void OnSuperCamEvent(SuperCamEventArgs args);
}
