/*
 * Shows one card unlocked by a league inside an arena list row and can be pooled. Init hands the
 * card ID to a card controller along with a rule for when the card counts as available.
 */
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;

using UnityEngine;
using UnityEngine.UI.Extensions;
using BELNEZA.Keystone;

namespace Hail.UI
{
	public class ArenaUnlocksCellController : ScrollViewCell, IPoolObject
	{
		[SerializeField] private UICharacterCardController _CardController;

		private CanvasGroup _canvasGroup;
		/// <summary>
		/// Uses an existing CanvasGroup or adds one, and caches it after the first get.
		/// </summary>
		public CanvasGroup CanvasGroup
		{
			get
			{
				if (_canvasGroup == null)
				{
					_canvasGroup = gameObject.GetComponent<CanvasGroup>();
				}
				if (_canvasGroup == null)
				{
					_canvasGroup = gameObject.AddComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}

		public void Init( string cardId, int playerLeague)
		{
			// The card counts as available only when its arena unlock is at or below the player's
			// league and it is released. E.g. unlock 4 fails for a player in league 3.
			_CardController.Init( cardId, -1, card => { return card.ArenaUnlock <= playerLeague && CardManager.Instance.IsCardReleased(card.ID); }, false);
		}


		public void OnClick()
		{
			if (_CardController != null)
			{
				_CardController.OnClick();
			}
		}

		#region IPoolObject implementation

		public string GetPrefabPath()
		{
			return "ui_bundle/Hail/2.0_MainHub/ArenaUnlocksCell";
		}

		public Transform GetTransform()
		{
			return transform;
		}

		public void OnReuse()
		{
		}

		public void OnRelease()
		{
		}
		#endregion
	}
}
