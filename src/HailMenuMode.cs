/*
 * Runs the main menu game mode: OnLoad reads its Config from Data, loads the menu scene, opens the
 * global HUD with that Config and waits for the title screen fade, each wait polling a
 * callback-set flag once per frame. LoadIntoHailGameMode turns a match-found response into match
 * data and switches mode after the loading screen fades in. FadeOut and FadeIn wrap the switch
 * with window fades and broadcasts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using BELNEZA.Events;
using Hail.UI;

	public class HailMenuMode : GameMode
	{
		public class Config
		{
			public bool LoggingIn;
			public HailMode.HailData HailData;
			public PVPMatchCompleteResponse MatchResponse;
			public MainHubController.HubScreens HubScreen = MainHubController.HubScreens.Battle;
		}
		
		private Config _data;
		
		public override IEnumerator OnLoad()
		{
            Application.targetFrameRate = 60;
            
			// _data is null when Data isn't a Config; FadeOut checks for that, while
			// LoadIntoHailGameMode needs it set.
			_data = Data as Config;
			
			LoadingScreenManager.Instance.Progress();
			
			bool loading = true;
			
			// The callback clears loading, and the loop below yields one frame at a time until it
			// does.
			BELNEZA.AssetManager.Instance.LoadScene( "MainMenu_Bundle/MainMenu", () =>
            {
                loading = false;
			});
			
			while(loading)
			{
				yield return null;
			}
			
			
			BELNEZA.FTE.FtueManager.CheckAndStartSequence("fte_hub", true);
			
			LoadingScreenManager.Instance.Progress();
			
			GlobalHudController controller = WindowsManager.Open<GlobalHudController>("Hail/0.0_Global/GlobalHudController", UILayer.OVERLAY, false);
            controller.Init(_data);

            bool fadedOut = false;
            UI.TitleScreenController.FadeOut( () =>
            {
                fadedOut = true;
            });

            while (!fadedOut)
            {
                yield return null;
            }
		}

		public static void Preload()
		{
			// Loads guild icons 1 through 25 with two-digit names: i = 7 gives "07", i = 12 gives
			// "12".
			for( int i = 1; i < 26; ++i )
			{
				string iconNumber = i.ToString();
				
				if( i < 10 )
				{
					iconNumber = "0" + i.ToString();
				}
				
				BELNEZA.AssetManager.Instance.LoadAsset( "ui_bundle/Hail/CommonIcons/GuildIcons/pf_guild_icon_" + iconNumber + ".prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT );
			}
            BELNEZA.AssetManager.Instance.LoadAsset("ui_bundle/Hail/CommonIcons/guildicons/guild_icon_default.prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT);

            BELNEZA.AssetManager.Instance.LoadAsset("ui_bundle/Hail/CommonIcons/Leaderboards/icon_leaderboard_place_1.prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT);
            BELNEZA.AssetManager.Instance.LoadAsset("ui_bundle/Hail/CommonIcons/Leaderboards/icon_leaderboard_place_2.prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT);
            BELNEZA.AssetManager.Instance.LoadAsset("ui_bundle/Hail/CommonIcons/Leaderboards/icon_leaderboard_place_3.prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT);

            BELNEZA.AssetManager.Instance.LoadAsset("ui_bundle/Hail/2.0_MainHub/Guilds/GuildCell.prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT);

           UIPrefabsManager.Load("Hail/Leaderboards/LeaderboardPlayerCell", false, false, false, true);
           UIPrefabsManager.Load("Hail/Leaderboards/LeaderboardGuildCell", false, false, false, true);
           UIPrefabsManager.Load("Hail/Leaderboards/9.1_Leaderboards", false, false, false, true);
            GuildTabController.Preload();
		}

		public override IEnumerator OnUnload()
		{
			AudioManager.Instance.StopMusic();
			AudioManager.Instance.StopAmbience();
			yield break;
		}
		
		public override void OnReady()
		{
		}

        public static bool LoginFlow()
        {
            // Explicit cast: null mode data returns false, but data of another type throws
            // InvalidCastException.
            Config c = (Config) GameModeManager.Instance.CurrentModeData;
            if(c != null)
            {
                return c.LoggingIn;
            }
            return false;
        }

		public void LoadIntoHailGameMode( HailMatchFoundResponse matchResponse, MainHubController.HubScreens hubScreen )
		{
			// Overwrites any HailData already in the Config; the mode switch waits for the loading
			// screen fade-in callback.
			_data.HailData = HailMode.BuildDataFromResponse(matchResponse);
			_data.HailData.HubScreen = hubScreen;
            
            LoadingScreenManager.Instance.FadeIn(12, () =>
            {
                GameModeManager.Instance.SetMode( GameModeManager.GameModeType.HailMode, _data.HailData, null);
            });
		}
		
		public override IEnumerator FadeOut()
		{
			if (_data != null)
            {
                _data.LoggingIn = false;
            }
		
			bool fading = true;
            // Inside the callback the broadcast goes out before the popup, overlay and screen
            // layers are closed; the coroutine ends on the frame after fading is cleared.
            WindowsManager.FadeOut(() =>
            {
                GameEventsManager.Instance.BroadcastMessage( "ON_HAIL_MENU_FADE_OUT_COMPLETE" );
	
                WindowsManager.CloseAllOnLayer(UILayer.POPUP);
                WindowsManager.CloseAllOnLayer(UILayer.OVERLAY);
                WindowsManager.CloseAllOnLayer(UILayer.SCREEN);
                
				fading = false;
			});
			
			while( fading )
			{
				yield return null;
			}
			
		}
		
		public override IEnumerator FadeIn()
		{
			// Waits one frame before the window fade-in; the loading screen fades out only after
			// it, and the broadcast only after both, while the coroutine itself returns without
			// waiting for either fade.
			yield return null;
           
			WindowsManager.FadeIn( () =>
            {
                LoadingScreenManager.Instance.FadeOut( () =>
                {
                    GameEventsManager.Instance.BroadcastMessage( "ON_HAIL_MENU_FADE_IN_COMPLETE" );
                    });
            });
        }
    }
