/*
 * Popup with a text field prefilled by Init; on confirm it passes the entered text to the
 * callback, if any, and always closes.
 */
using UnityEngine;

namespace Hail.UI {
	public class InputMessagePopupController : WindowController {

		private System.Action<string> _onConfirm;
		[SerializeField] private BELNEZA.Keystone.UI.TextInputController	_Message;

		public void Init(System.Action<string> onConfirm, string defaultText="") {

			_onConfirm = onConfirm;
			_Message.SetCurrentText(defaultText);
		}

		public void OnClickConfirm() {
		
			if (_onConfirm != null) {
				_onConfirm(_Message.GetCurrentText());
			}
			
			Close();
		}
	}
}
