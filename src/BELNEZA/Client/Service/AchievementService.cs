/*
 * Wraps the achievement endpoints of ClientManager.Instance.Client, choosing guild or personal
 * routes with the isGuild flag. On error, each call passes only the error to the callback and
 * skips every local update. GetAchievements hands the first returned quest to the quest manager
 * before calling back. ClaimAchievement records current card ids, posts the claim, applies any
 * drops to the client and then reports the result.
 */
using System.Collections.Generic;
using BELNEZA.Client.Model;
using BELNEZA.Events;

namespace BELNEZA.Client.Service{
    public class AchievementService {  
        public AchievementService(){ }

        public void GetAchievements(bool isGuild, System.Action<ResponseError,AchievementsQuestsResponse> callback) {
            string url = "/achievements";
            Dictionary<string,object> data = new Dictionary<string,object> {};
            if (isGuild) {
                url = "/achievements/guild";
                // The guild route also sends GuildId from the cached UserStat.
                data.Add( "guildId", ClientManager.Instance.UserStat.GuildId );
            }
            ClientManager.Instance.Client
                .At(url)
                .Body( data )
                .Get<OZResponseWrapper<AchievementsQuestsResponse>>((err, res) => {
                    if (err != null) {
                        callback (err, null);
                        return;
                    }
                    //store the quests
                    if( res != null && res.result != null && res.result.Quests != null && res.result.Quests.Count > 0 ) {
                        Hail.QuestManager.Instance.UpdateActiveQuest( res.result.Quests[0], isGuild );
                    }
                    callback (null, res.result);
                });
        }
     
        public void ClaimAchievement(string id, bool isGuild, System.Action<ResponseError, ProductDropWrapper> callback) {
            // Card ids are recorded before the request is sent, so they reflect the state before
            // any drops are applied.
            CardManager.Instance.StorePreviousCardIds();

            ClaimAchievementRequest request = new ClaimAchievementRequest();
            request.a_id = id;
            string url = "/achievements/claim";
            if( isGuild ) {
                url = "/achievements/guild-claim";
            }

            ClientManager.Instance.Client
                .At( url )
                .Body(request)
                .Post<OZResponseWrapper<ProductDropWrapper>>((err, res) => {
                    if (err != null) {
                        callback (err, null);
                        return;
                    }
                    if(res.result != null && res.result.Drops != null) {
                        // The drops are copied into a List<IConsumable> because generic lists are
                        // invariant, so a List<ProductDrop> cannot be passed as that type.
                        List<BELNEZA.Client.Gamedata.IConsumable> claimedDrops = new List<BELNEZA.Client.Gamedata.IConsumable>();
                        for( int i = 0; i < res.result.Drops.Count; ++i ) {
                            claimedDrops.Add( res.result.Drops[i] );
                        }
                        Consumables.UpdateClientWithDrops( claimedDrops, "placeholder" );
                    }
                    callback(null, res.result);
                });
        }

        /// <summary>
        /// Each completed achievement gets a QUESTS notification plus DAILY_QUESTS when ResetFreq
        /// is exactly "DAILY", or STORY_QUESTS for any other value, including none.
        /// </summary>
        void UpdateAchievementNotifications( List<Achievement> achievements ){
            for(int i = 0; i < achievements.Count; ++i) {
                if(achievements[i].Completed) {
                    NotificationsManager.Instance.StoreNewNotification(NotificationType.QUESTS, achievements[i].ID, null);
                    string resetFreq = achievements[i].GetAchievementData().ResetFreq;
                    if(!string.IsNullOrEmpty(resetFreq) && resetFreq.Equals("DAILY")) {
                        NotificationsManager.Instance.StoreNewNotification(NotificationType.DAILY_QUESTS, achievements[i].ID, null);
                    } else {
                        NotificationsManager.Instance.StoreNewNotification(NotificationType.STORY_QUESTS, achievements[i].ID, null);
                    }
                }
            }
        }
    }

    public class ClaimAchievementRequest {
        public string a_id;
    }
}
