/*
 * Builds the bottom navigation bar from a list of BtnConfig entries and routes selection through a
 * toggle group. Init loads one button prefab per config under the container and uses the config's
 * list position as its index. The chat button gets a PlayerGuildIconController on its Icon child
 * instead of a sprite. Buttons that carry an FtueComponent get the config Id appended to their id,
 * and those with a notifications listener get a notification type chosen by Id. The toggle group
 * then receives all the buttons with this controller as delegate, and OnButtonSelected runs the
 * matching config's ButtonClickAction.
 */
using UnityEngine;
using System.Collections.Generic;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.FTE;
using System;
using BELNEZA.Events;
using Hail.UI;

namespace Hail.UI
{
public class GlobalBottomBarController : MonoBehaviour, IButtonBaseToggleGroupDelegate
{
    public class BtnConfig
    {
        public string Id = string.Empty;
        public string SpritePath = string.Empty;
        public Action ButtonClickAction;
    }

	#region variables
	[SerializeField]
	private Transform _ButtonsContainer;

    [SerializeField]
    private ButtonBaseToggleGroup _ToggleGroup;

    private List<GlobalBottomBarButtonController> _buttonList = new List<GlobalBottomBarButtonController>();
    private List<BtnConfig> _buttonConfigs = new List<BtnConfig>();
	#endregion	//variables

	#region methods
	/// <summary>
	/// Falls back to a ButtonBaseToggleGroup on this GameObject when the serialized field is unset,
	/// and stores the result.
	/// </summary>
	public ButtonBaseToggleGroup ToggleGroup
    {
        get
        {
            if (_ToggleGroup == null)
            {
                _ToggleGroup = GetComponent<ButtonBaseToggleGroup>();
            }

            return _ToggleGroup;
        }
    }

    public int count
    {
        get { return _ToggleGroup.ButtonCount; }
    }

	public void Init(List<BtnConfig> btnConfigs)
	{
		_buttonConfigs = btnConfigs;
		_buttonList.Clear();

        List<ButtonBaseController> buttons = new List<ButtonBaseController>();

		for(int i = 0; i < _buttonConfigs.Count; i++)
		{
            GlobalBottomBarButtonController buttonBarButtonController = UIPrefabsManager.Load<GlobalBottomBarButtonController>(Constants.GlobalPath + "BtnGlobalMenu");
            buttonBarButtonController.transform.SetParent(_ButtonsContainer, false);

            // The button's own click callback stays null, so its clicks act only through the
            // toggle group that has this controller as delegate.
            buttonBarButtonController.Init(i, null);

            // Ids are compared after ToLower, so "Chat" and "CHAT" both match here.
            if(_buttonConfigs[i].Id.ToLower().Equals("chat"))
            {
                // special treatment for chat button to show player's guild
                // note that we expect the object with "Icon" to be a child of button
                GameObject iconGameObject = Utils.FindGameObject("Icon", buttonBarButtonController.gameObject);

                if (iconGameObject != null)
                {
                    iconGameObject.AddComponent<PlayerGuildIconController>();
                }
            }
            else
            {
                // default behaviour
                buttonBarButtonController.SetImage(_buttonConfigs[i].SpritePath);
            }

            buttons.Add(buttonBarButtonController);
			_buttonList.Add(buttonBarButtonController);

			FtueComponent ftueComp = buttonBarButtonController.GetComponent<FtueComponent>();
            if (ftueComp != null)
            {
                // E.g. an FtueComponent id "BTN_" with config Id "loadout" becomes "BTN_LOADOUT".
                ftueComp.SetId(ftueComp.Id + _buttonConfigs[i].Id.ToUpper());
            }
			
			NotificationsListenerController notifsListener = buttonBarButtonController.GetComponent<NotificationsListenerController>();
			if(notifsListener != null)
			{
				// Loadout maps to upgradable cards, chat to chat and rewards to store; any other
				// Id keeps the prefab's notification type.
				if(_buttonConfigs[i].Id.ToLower().Equals("loadout"))
				{
					notifsListener.NotificationType = NotificationType.UPGRADABLE_CARDS;
				}
				else if(_buttonConfigs[i].Id.ToLower().Equals("chat"))
				{
					notifsListener.NotificationType = NotificationType.CHAT;
				}
				else if(_buttonConfigs[i].Id.ToLower().Equals("rewards"))
				{
					notifsListener.NotificationType = NotificationType.STORE;
				}
			}
		}

        _ToggleGroup.Init(buttons, this, 0);
	}
	
	public string GetTextForIndex(int index)
    {
		// The index is used without a range check; it matches the button order built in Init.
		return _buttonConfigs[index].Id;
    }

	public void SetCurrent(int index)
    {
        _ToggleGroup.SelectButton(index);
    }

    /// <summary>
    /// Every selection is accepted.
    /// </summary>
    public bool ValidateSelection(int index, ButtonBaseController button)
    {
        return true;
    }

    public void OnButtonSelected(int index, ButtonBaseController button)
    {
		// A config with no action leaves its button selectable but without any effect.
		if(_buttonConfigs[index].ButtonClickAction != null)
		{
			_buttonConfigs[index].ButtonClickAction();
		}
    }
	#endregion	//methods
}
}
