/*
 * Ties hero buttons to a scroll view. Start registers each child button by hero, disables heroes
 * not in SelectableCharacters, wires both the buttons and the scroll to selection, and selects
 * Human. Selection marks the chosen button SELECTED and returns the previous one to ACTIVE.
 */
using UnityEngine;

namespace UI
{
	public class CharacterSelectController : MonoBehaviour
	{
		public enum Heroes
		{
			None,
			Human,
			Orc,
			Elf,
			Dwarf,
			Goblin
		}

		public Transform ButtonsContainer;
		public CharacterSelectScrollController ScrollSelectController;

		private Heroes _lastSelectedHero;

		public System.Collections.Generic.List<Heroes> SelectableCharacters = new System.Collections.Generic.List<Heroes>();

		System.Collections.Generic.Dictionary<Heroes, CharacterSelectButtonController> _characterButtons =
			new System.Collections.Generic.Dictionary<Heroes, CharacterSelectButtonController>();

		void Start()
		{
			var buttons = ButtonsContainer.GetComponentsInChildren<CharacterSelectButtonController>();
			for(var i = 0; i < buttons.Length; i++)
			{
				if(!SelectableCharacters.Contains(buttons[i].Hero))
				{
					buttons[i].SetState(BELNEZA.Keystone.UI.ButtonState.DISABLED, true);
				}

				buttons[i].Init(OnCharacterSelected);
				// Each hero may have one button; Dictionary.Add throws on a duplicate.
				_characterButtons.Add(buttons[i].Hero, buttons[i]);
			}

			ScrollSelectController.Init(SelectCharacter);

			OnCharacterSelected(Heroes.Human);
		}

		void OnCharacterSelected(Heroes heroClicked)
		{
			// Clicks during a scroll are ignored. A new hero scrolls to its button's sibling index
			// over the last selectable index, so index 1 of 2 heroes gives 1/1, the far end. The
			// first selection from None skips scrolling.
			if(ScrollSelectController.Scrolling)
			{
				return;
			}

			if(heroClicked != _lastSelectedHero)
			{
				if(_lastSelectedHero != Heroes.None)
				{
					var amount = SelectableCharacters.Count - 1;
					ScrollSelectController.Scroll(_characterButtons[heroClicked].transform.GetSiblingIndex(), amount);
				}

				SelectCharacter(heroClicked);
			}
		}

		void SelectCharacter(Heroes selected)
		{
			if(_lastSelectedHero != Heroes.None)
			{
				_characterButtons[_lastSelectedHero].SetState(BELNEZA.Keystone.UI.ButtonState.ACTIVE, true);
			}

			_lastSelectedHero = selected;
			_characterButtons[selected].SetState(BELNEZA.Keystone.UI.ButtonState.SELECTED, true);
		}
	}
}
