using UnityEngine.UI;

namespace BELNEZA.Keystone.UI
{
	/// <summary>
	/// A graphic that draws nothing; it only takes UI raycasts, so it can block input over its rect.
	/// </summary>
	public class NonDrawingGraphic : Graphic
	{
	}
}
