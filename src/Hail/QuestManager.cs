/*
 * Holds quest state for the UI, keeping user and guild quests in separate fields.
 * UpdateActiveQuest stores the quest and its expiry time, and keeps a snapshot of its first
 * achievement as the "updated" quest. It also makes the first unclaimed achievement the active
 * one, or null when none remain. OnQuestClaimed later uses the stored quest to move the active
 * entry past a claimed ID. Static helpers save per-quest progress in PlayerPrefs under a key built
 * from the current user's ID and the quest ID.
 */
using BELNEZA.Client.Model;
using BELNEZA.Keystone.Services;
using UnityEngine;

namespace Hail
{
	public class QuestManager : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so Instance is null before that and points to the most recently awakened
		/// component.
		/// </summary>
		private static QuestManager _instance = null;

		private UserQuest _activeQuest;
		private long _expireTime;
		
		private GuildQuest _activeGuildQuest;
		private long _guildQuestExpireTime;

		private UserQuest _updatedUserQuest;
		private GuildQuest _updatedGuildQuest;

		private Quest _guildQuestLog;
		private Quest _userQuestLog;

		public QuestManager()
		{

		}

		public static QuestManager Instance
		{
			get
			{
				return _instance;
			}
		}

		void Awake()
		{
			_instance = this;
		}

		public void UpdateActiveQuest( Quest quest, bool isGuildQuest = false )
		{
			// An empty quest clears only the active entry and its expiry time; the updated
			// snapshot and stored log keep their earlier values.
			if (quest.Achievements == null || quest.Achievements.Count <= 0)
			{
				if ( isGuildQuest )
				{
					_activeGuildQuest = null;
					_guildQuestExpireTime = quest.ExpiresAt;
				}
                else
                {
					_activeQuest = null;
					_expireTime = quest.ExpiresAt;
				}
				
				return;
			}

			// The updated snapshot is always the first achievement, claimed or not.
			var achievement = quest.Achievements[0];

			if (isGuildQuest)
			{
				_updatedGuildQuest = new GuildQuest();
				_updatedGuildQuest.CopyAchievement(achievement);
				
				_guildQuestExpireTime = quest.ExpiresAt;
				// Kept so OnQuestClaimed can search it for the next unclaimed achievement.
				_guildQuestLog = quest;
			}
			else
			{
				_updatedUserQuest = new UserQuest();
				_updatedUserQuest.CopyAchievement(achievement);
				
				_expireTime = quest.ExpiresAt;
                _userQuestLog = quest;
            }
			
			achievement = null;
			
			// Picks the first unclaimed achievement in list order.
			for( int i=0; i<quest.Achievements.Count; ++i )
			{
				if( !quest.Achievements[i].Claimed )
				{
					achievement = quest.Achievements[i];
					break;
				}
			}

			if (achievement == null)
			{
				if (isGuildQuest)
				{
					_activeGuildQuest = null; //Goal achieved, don't show it
				}
				else
				{
					_activeQuest = null; //Goal achieved, don't show it
				}

				return; 
			}

			if ( isGuildQuest )
			{
				// An existing active object is overwritten in place, so code holding that
				// reference sees the new values.
				if ( _activeGuildQuest == null )
				{
					_activeGuildQuest = new GuildQuest();
				}
				
				_activeGuildQuest.CopyAchievement(achievement);
			}
            else
            {
				if ( _activeQuest == null )
				{
					_activeQuest = new UserQuest();
				}
				
				_activeQuest.CopyAchievement(achievement);
			}
		}

		public UserQuest GetActiveQuest( bool guildQuest = false )
		{
			if ( guildQuest )
			{
				return _activeGuildQuest;
			}
			
			return _activeQuest;
		}

		public UserQuest GetUpdatedQuest( bool guildQuest = false )
		{
			if ( guildQuest )
			{
				return _updatedGuildQuest;
			}
			
			return _updatedUserQuest;
		}

		public long GetExpireTime( bool guildQuest = false )
		{
			if ( guildQuest )
			{
				return _guildQuestExpireTime;
			}
			
			return _expireTime;
		}

		/// <summary>
		/// Moves the active quest to the first achievement that is neither claimed nor questId. The
		/// ID is skipped explicitly, so it is passed over even if the log still marks it unclaimed.
		/// If no other achievement qualifies, the active quest is left as it was. Nothing happens
		/// before UpdateActiveQuest has stored a log for that kind.
		/// </summary>
		public void OnQuestClaimed(string questId, bool guildQuest = false)
		{
			if (guildQuest)
			{
				if (_guildQuestLog == null || _guildQuestLog.Achievements == null)
					return;

				for (int i = 0; i < _guildQuestLog.Achievements.Count; ++i)
				{
					if (_guildQuestLog.Achievements[i].Claimed || _guildQuestLog.Achievements[i].ID.Equals(questId))
						continue;
                        
					if(_activeGuildQuest == null)
					{
						_activeGuildQuest = new GuildQuest();
					}
							
					_activeGuildQuest.CopyAchievement(_guildQuestLog.Achievements[i]);

					break;
				}
			}
			else
			{
				if (_userQuestLog == null || _userQuestLog.Achievements == null)
					return;
					
				for (int i = 0; i < _userQuestLog.Achievements.Count; ++i)
				{
					if (_userQuestLog.Achievements[i].Claimed || _userQuestLog.Achievements[i].ID.Equals(questId))
						continue;

					if (_activeQuest == null)
					{
						_activeQuest = new UserQuest();
					}
							
					_activeQuest.CopyAchievement(_userQuestLog.Achievements[i]);
					break;
				}
            }
		}

		public static void RemoveQuestProgress(string questId)
		{
			// Keys include the user ID, so separate accounts on one device keep separate progress.
			string key = GetQuestPlayerPrefsKey(questId);

			if (PlayerPrefs.HasKey(key))
			{
				PlayerPrefs.DeleteKey(key);
			}
		}

		public static void SetQuestProgress(string questId, int progress)
		{
			string key = GetQuestPlayerPrefsKey(questId);
			PlayerPrefs.SetInt(key, progress);
		}

		public static int GetLastQuestProgress(string questId)
		{
			string key = GetQuestPlayerPrefsKey(questId);
            int lastKnownProgress = 0;
            
            if (PlayerPrefs.HasKey(key))
            {
	            lastKnownProgress = PlayerPrefs.GetInt(key);
            }
            else
            {
				// A missing key is written as 0, so the next HasKey check returns true.
				PlayerPrefs.SetInt(key, lastKnownProgress);
            }

            return lastKnownProgress;
		}

		private static string GetQuestPlayerPrefsKey(string questId)
		{
			// Requires an IUserProvider to be registered with a non-null User.
			var user = ServiceLocator.Get<IUserProvider>().User;
			return user.Id + "_" + questId;
		}
	}

	/// <summary>
	/// Plain copy of an achievement's ID, state and progress; CopyAchievement overwrites all five
	/// fields each time.
	/// </summary>
	public class UserQuest
	{
		public string ID;
		public bool Completed;
		public int Progress;
		public int Total;
		public bool Claimed;

		public UserQuest()
		{
			
		}
	


		public BELNEZA.Client.Gamedata.AchievementData GetQuestsData()
		{
			// Looks up static achievement data by the copied ID.
			return BELNEZA.Client.GamedataManager.Instance.Gamedata.Achievements.FindByPK(ID);
		}   
	      
		public void CopyAchievement( BELNEZA.Client.Model.Achievement achievement )
		{
			ID = achievement.ID;
			Completed = achievement.Completed;
			Progress = achievement.Progress;
			Total = achievement.Total;
			Claimed = achievement.Claimed;
		}	 
	}

	/// <summary>
	/// Adds no members; only the type marks a quest as a guild quest.
	/// </summary>
	public class GuildQuest : UserQuest
	{
		public GuildQuest() : base()
		{
			
		}
	}
}
