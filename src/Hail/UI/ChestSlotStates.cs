/*
 * Serializable holders for the text, timer and progress references that the chest slot uses in its
 * locked and unlocking views.
 */
using System;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
	[Serializable]
	public class LockedState
	{
		public TextMeshProUGUI TimeText;
		public TextMeshProUGUI ArenaText;
	}

	[Serializable]
	public class UnlockingState
	{
		public TextMeshProUGUI PriceText;
		public TimerWidgetController TimeWidget;
		public ProgressBarController ProgressBar;
	}
}
