/*
 * A bottom-bar button that passes its index to the callback given in Init when clicked, and skips
 * the callback while the button is already in the selected state. Start wires OnClick to the base
 * button's click event, and SetImage takes its sprite from the global atlas.
 */
using BELNEZA.Keystone.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using Hail;
using Hail.UI;

namespace Hail.UI
{
public class GlobalBottomBarButtonController : ButtonBaseController
{
	#region variables
	[SerializeField]
	private UIImage ButtonImage;

	private int _index;
	private Action<int> _onClick;
    #endregion // variables

    #region unity methods
#pragma warning disable 0108
    private void Start()
	#pragma warning restore 0108
    {
		onClick.AddListener(OnClick);
	}
	#endregion	//unity methods

    #region methods
	public void Init(int index, Action<int> onClick)
	{
		_index = index;
		_onClick = onClick;
	}

	public void SetImage(string spritePath)
	{
		ButtonImage.sprite = HailSpriteManager.Instance.GetSprite("HailAtlas_Global", spritePath);
	}

	public void OnClick()
	{
		if(state == ButtonState.SELECTED)
		{
			return;
		}

        if (_onClick != null)
		{
			_onClick(_index);
		}
	}
	#endregion	//methods
}
}
