/*
 * Works out how far each leaderboard entry has moved since the list was last seen on this device.
 * Each board gets a key built from the local user id, a prefix, a users or guilds, global or local
 * suffix, and the leaderboard type name. That board's last positions are kept in memory and in
 * PlayerPrefs as JSON. When any entry is new or has a different position, every change is
 * recomputed from the old snapshot and the snapshot is replaced and saved. Otherwise, the stored
 * changes are copied back onto the entries, so the arrows persist until the ranking moves again.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using BELNEZA.Client;
using BELNEZA.Client.Service;
using UnityEngine;

namespace Hail.UI
{
    public class LeaderboardDiff : MonoBehaviour
    {
        /// <summary>
        /// The storage key is user id, then this prefix, then a suffix, then the type name. An
        /// example is the user id followed by "LEADERBOARD_CACHE_USER_GLOBAL" and the type.
        /// </summary>
        private const string LEADERBOARD_CACHE_PREF_KEY_PREFIX = "LEADERBOARD_CACHE_";
        private const string LEADERBOARD_CACHE_PREF_GLOBAL_USER_SUFFIX = "USER_GLOBAL";
        private const string LEADERBOARD_CACHE_PREF_GLOBAL_GUILDS_SUFFIX = "GUILDS_GLOBAL";
        private const string LEADERBOARD_CACHE_PREF_LOCAL_USER_SUFFIX = "USER_LOCAL";
        private const string LEADERBOARD_CACHE_PREF_LOCAL_GUILDS_SUFFIX = "GUILDS_LOCAL";

        /// <summary>
        /// Snapshot of one entry: its last position and the change computed for it. Public fields
        /// and a constructor whose parameter names match them let Json.NET serialize and rebuild
        /// it.
        /// </summary>
        public class PositionCache
        {
            public int Position;
            public int PositionChange;
            public PositionCache(int position, int positionChange)
            {
                Position = position;
                PositionChange = positionChange;
            }
        }

        /// <summary>
        /// Maps a storage key to a dictionary from entry Id to that entry's snapshot.
        /// </summary>
        Dictionary<string, Dictionary<string, PositionCache>> _leaderboardCache = new Dictionary<string, Dictionary<string, PositionCache>>();

        public void GetChangeForUsers(bool global, List<UserLeaderboardInfo> userLeaderboard, LeaderboardType leaderboardType)
        {
            // An empty or null list returns early, so it never overwrites a stored snapshot.
            if(userLeaderboard == null || userLeaderboard.Count <= 0)
            {
                return;
            }

            string leaderBoardCacheKey = string.Empty;
            if (global)
            {
                leaderBoardCacheKey = LEADERBOARD_CACHE_PREF_GLOBAL_USER_SUFFIX + leaderboardType.ToString();
            }
            else
            {
                leaderBoardCacheKey = LEADERBOARD_CACHE_PREF_LOCAL_USER_SUFFIX + leaderboardType.ToString();
            }

            // Both entry kinds are viewed as LeaderboardInfo so that one comparison routine
            // handles users and guilds.
            List<LeaderboardInfo> leaderboardAsLeaderboardInfo = userLeaderboard.Cast<LeaderboardInfo>().ToList();
            GetChangeForLeaderboard(ClientManager.Instance.User.Id + LEADERBOARD_CACHE_PREF_KEY_PREFIX + leaderBoardCacheKey, leaderboardAsLeaderboardInfo);
        }

        public void GetChangeForGuilds(bool global, List<GuildsLeaderboardInfo> guildsLeaderboard, LeaderboardType leaderboardType)
        {
            if (guildsLeaderboard == null || guildsLeaderboard.Count <= 0)
            {
                return;
            }
            string leaderBoardCacheKey = string.Empty;
            if (global)
            {
                leaderBoardCacheKey = LEADERBOARD_CACHE_PREF_GLOBAL_GUILDS_SUFFIX + leaderboardType.ToString();
            }
            else
            {
                leaderBoardCacheKey = LEADERBOARD_CACHE_PREF_LOCAL_GUILDS_SUFFIX + leaderboardType.ToString();
            }

            List<LeaderboardInfo> leaderboardAsLeaderboardInfo = guildsLeaderboard.Cast<LeaderboardInfo>().ToList();
            GetChangeForLeaderboard(ClientManager.Instance.User.Id + LEADERBOARD_CACHE_PREF_KEY_PREFIX + leaderBoardCacheKey, leaderboardAsLeaderboardInfo);
        }

        /// <summary>
        /// Entries with a null or empty Id are skipped in every pass, so they never get a change
        /// value and never enter the snapshot.
        /// </summary>
        private void GetChangeForLeaderboard(string key, List<LeaderboardInfo> userLeaderboard)
        {
            bool shouldRecalculate = false;

            // Ensures _leaderboardCache[key] exists before the indexers below read it. Later code
            // relies on this.
            GetLeaderboardCache(key);

            for (int i = 0; i < userLeaderboard.Count; ++i)
            {
                if (string.IsNullOrEmpty(userLeaderboard[i].Id))
                {
                    continue;
                }

                // A single new or moved entry is enough to rebuild the whole snapshot, so the scan
                // stops at the first one.
                if (PositionHasChanged(key, userLeaderboard[i]))
                {
                    shouldRecalculate = true;
                    break;
                }
            }

            if (shouldRecalculate)
            {
                // The old snapshot stays in _leaderboardCache[key] until after this loop, because
                // SetPositionChange compares against it. Assigning the new dictionary earlier
                // would make every delta zero. A repeated Id in the list makes Add throw.
                Dictionary<string, PositionCache> newPositionCache = new Dictionary<string, PositionCache>();

                for (int i = 0; i < userLeaderboard.Count; ++i)
                {
                    if (string.IsNullOrEmpty(userLeaderboard[i].Id))
                    {
                        continue;
                    }

                    SetPositionChange(key, userLeaderboard[i]);
                    PositionCache positionCache = new PositionCache(userLeaderboard[i].Position, userLeaderboard[i].PositionChange);
                    newPositionCache.Add(userLeaderboard[i].Id, positionCache);
                }
                _leaderboardCache[key] = newPositionCache;

                // The snapshot is only written when something moved, so unchanged boards cost no
                // PlayerPrefs write.
                SaveLeaderboardCache(key);
            }
            else
            {
                // No position changed here, so every Id in the list is already in the snapshot,
                // and its saved change is restored.
                for (int i = 0; i < userLeaderboard.Count; ++i)
                {
                    if (string.IsNullOrEmpty(userLeaderboard[i].Id))
                    {
                        continue;
                    }

                    if(_leaderboardCache[key].ContainsKey(userLeaderboard[i].Id))
                    {
                        userLeaderboard[i].PositionChange = _leaderboardCache[key][userLeaderboard[i].Id].PositionChange;
                    }
                }
            }
        }

        /// <summary>
        /// The result is positive when the entry moved up (to a smaller position number). For
        /// example, a cached position 5 and a current position 2 give +3, and 2 to 5 gives -3.
        /// </summary>
        public void SetPositionChange(string key, LeaderboardInfo info)
        {
            int currentPosition = info.Position;
            int cachedPosition = -1; // default case when clanmember not in cache

            if (_leaderboardCache[key].ContainsKey(info.Id))
            {
                cachedPosition = _leaderboardCache[key][info.Id].Position;
            }

            int posChange = 0;

            // For an entry missing from a non-empty snapshot, the change is measured from just
            // below the old list. With 10 cached entries and a new entry at position 4, the result
            // is 10 - 4 = 6. With an empty snapshot (first view), every change is 0.
            if (cachedPosition == -1) // means user was not in previous list
            {
                if (_leaderboardCache[key].Count > 0)
                {
                    posChange = _leaderboardCache[key].Count - currentPosition;
                }
                else
                {
                    posChange = 0;
                }
            }
            else
            {
                posChange = cachedPosition - currentPosition;
            }

            info.PositionChange = posChange;
        }

        /// <summary>
        /// True for an Id absent from the snapshot as well as for a different position.
        /// </summary>
        private bool PositionHasChanged(string key, LeaderboardInfo info)
        {
            string userId = info.Id;

            if (!_leaderboardCache[key].ContainsKey(userId) || _leaderboardCache[key][userId].Position != info.Position)
            {
                return true;
            }

            return false;
        }

        private void GetLeaderboardCache(string key)
        {
            // Storage is read only when the in-memory snapshot is missing, null or empty. After
            // the first load, later calls reuse memory.
            if (_leaderboardCache.ContainsKey(key) && _leaderboardCache[key] != null && _leaderboardCache[key].Count > 0)
            {
                return;
            }

            Dictionary<string, PositionCache> cache = new Dictionary<string, PositionCache>();
            // A key with nothing stored yields an empty dictionary, which makes every entry count
            // as changed with a change of 0.
            string cacheInPlayerPrefs = PlayerPrefs.GetString(key);

            if (!string.IsNullOrEmpty(cacheInPlayerPrefs))
            {
                cache = JsonConvert.DeserializeObject<Dictionary<string, PositionCache>>(cacheInPlayerPrefs);
            }

            if (!_leaderboardCache.ContainsKey(key))
            {
                _leaderboardCache.Add(key, cache);
            }
            else
            {
                _leaderboardCache[key] = cache;
            }
        }

        private void SaveLeaderboardCache(string key)
        {

            // PlayerPrefs.Save flushes the write to disk immediately instead of waiting for the
            // application to quit.
            PlayerPrefs.SetString(key, JsonConvert.SerializeObject(_leaderboardCache[key]));
            PlayerPrefs.Save();
        }
    }
}
