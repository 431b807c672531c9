/*
 * Opens an alert window and fills it from a Config. The two shorter Show overloads wrap their
 * arguments in a Config, with one-element lists in the single-button case, and pass it to
 * Show(Config). Show(Config) picks the prefab, opens an AlertController through WindowsManager on
 * the configured layer and then calls SetUp on it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace BELNEZA.Keystone.UI
{
	public class Alert
	{
		public const string GENERIC_ALERT_PREFAB = "Hail/0.0_Global/GlobalPopup";

		public class Config
		{
			public string						Title;
			public string 						Message;
			public string 						PrefabName;
			public List<Action> 				WindowActions;
			public List<string> 				ButtonInfo;
			public bool 						ShowClose = true;
			public Hail.UI.UILayer 				UILayer = Hail.UI.UILayer.CRITICAL;
			public Action 						OnClose;
		}

		public static void Show(string title, string message, string button, Action actions)
		{
			Show(title, message, new List<string> { button }, new List<Action> { actions });
		}

		public static void Show(string title, string message, List<string> buttons, List<Action> actions)
		{
			Show(new Config{ Title = title, Message = message, ButtonInfo = buttons, WindowActions = actions});
		}

		public static void Show(Config config)
		{
			// A null PrefabName falls back to GENERIC_ALERT_PREFAB; any other value is passed to
			// WindowsManager as given.
			string prefab = (config.PrefabName == null) ? GENERIC_ALERT_PREFAB : config.PrefabName;
			AlertController controller = Hail.UI.WindowsManager.Open<AlertController>(prefab, config.UILayer, false);

			// When no controller comes back, SetUp never runs and the whole config, OnClose
			// included, is dropped.
			if (controller == null) return;

			controller.SetUp(config);
		}
	}
}
