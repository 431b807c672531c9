using UnityEngine;

namespace BELNEZA.Keystone.UI
{
	/// <summary>
	/// A window opened through the legacy WindowsManager. The manager keeps TopMostWindow up to date
	/// and dims what lies behind popups at the highest DimmerOpacity of its open windows; Close
	/// tells the manager and destroys the window.
	/// </summary>
	public class WindowController : MonoBehaviour
	{
		[SerializeField]
		protected float _DimmerOpacity = 0.75f;

		private WindowsManager _windowsManager;

		public bool TopMostWindow { get; set; }

		public float DimmerOpacity
		{
			get { return _DimmerOpacity; }
		}

		public void Init(WindowsManager windowsManager)
		{
			_windowsManager = windowsManager;
		}

		public virtual void Close()
		{
			if (_windowsManager != null)
			{
				_windowsManager.OnWindowClosed(this);
			}
			Destroy(gameObject);
		}
	}
}
