/*
 * A single emote button. Init shows the localized text when the emote has a text id; otherwise it
 * loads the emote prefab as an icon under the icon group, with its Animation disabled so the icon
 * stays still. A click reports the button's index to the callback given at Init.
 */
using System;
using UnityEngine;
using TMPro;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;

namespace Hail.UI
{
public class EmoteButtonController : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI _Text = null;
	[SerializeField] private Transform _IconGroup = null;
	private int _index;
	private Action<int> _onClick;

	public void Init(int index, PvPEmotesData data, Action<int> onClick)
	{
		_index = index;
		_onClick = onClick;

		// The text id takes precedence; the prefab is used only when there is no text id.
		if (!String.IsNullOrEmpty(data.EmoteLocId))
		{
			if (_Text != null)
			{
				_Text.SetText(LocalizationManager.Instance.Localize(data.EmoteLocId));
			}
		}
		else if (!String.IsNullOrEmpty(data.EmotePrefab))
		{
			// get and load icon
			GameObject emoteIcon = UIPrefabsManager.Load(
				"Hail/1.0_Battle/Emotes/"+data.EmotePrefab, false, true);
			// If the prefab fails to load, the button is left without an icon.
			if (emoteIcon == null) 
			{
				return;
			}	
			Animation anim = emoteIcon.GetComponent<Animation>();
			if (anim != null)
			{
				anim.enabled = false;
			}
			emoteIcon.transform.SetParent(_IconGroup, false);
		}
	}

	/// <summary>
	/// With no callback set, a click does nothing.
	/// </summary>
	public void OnClick()
	{
		if (_onClick != null)
		{
			_onClick(_index);
		}
	}
}
}
