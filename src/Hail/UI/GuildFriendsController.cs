//-----------------
// USING DIRECTIVES
//-----------------
using UnityEngine;

using Hail.UI;
using TMPro;
using BELNEZA.Client;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Gamedata;
using Facebook.Unity;

namespace Hail.UI
{
    ///-----------------------------------------------------------------------------
    /// GuildFriendsController
    ///-----------------------------------------------------------------------------
    public class GuildFriendsController : UIMonoBehaviour, BELNEZA.Keystone.UI.SimpleScrollView.ISimpleScrollViewDelegate
    {
        //---------------------
        // NESTED TYPES
        //---------------------

        //---------------------
        // MEMBERS
        //---------------------
        [SerializeField]
        BELNEZA.Keystone.UI.SimpleScrollView _FriendsScrollView;
        [SerializeField]
        GameObject _ConnectGroup;
        [SerializeField]
        TextMeshProUGUI _FriendsOnline;
        /// <summary>
        /// Leaderboard entries for Facebook friends. The list is empty until a fetch succeeds and
        /// is replaced as a whole by each successful fetch.
        /// </summary>
        List<BELNEZA.Client.Service.UserLeaderboardInfo> _friends = new List<BELNEZA.Client.Service.UserLeaderboardInfo>();

        //---------------------
        // PROPERTIES
        //---------------------

        //---------------------
        // MEMBER METHODS
        //---------------------
        void Awake()
        {
            _FriendsScrollView.Delegate = this;
        }

        void OnEnable()
        {
            // When Facebook is not logged in, the connect group is shown and no list is fetched.
            // While logged in, the list is fetched again each time the panel is enabled.
            if (!FB.IsLoggedIn)
            {
                if(!_ConnectGroup.activeSelf)
                {
                    _ConnectGroup.SetActive(true);
                }
                return;
            }

            SetUpFriendsList();
        }

        public void OnClickConnect()
        {
            // connect friends
            ClientManager.Instance.ConnectFacebookAccount((err) =>
            {
                // A failed connection leaves the connect group visible. Only on success is the
                // group hidden and the list loaded.
                if (err != null)
                {
                    return;
                }

                // set up the friends list
                _ConnectGroup.SetActive(false);
                SetUpFriendsList();
            });
        }

        void SetUpFriendsList()
        {
            ClientManager.Instance.GetFacebookFriendsLeaderboard((err, friends) =>
            {
                // On error, the previous list and view are left unchanged.
                if (err != null)
                {
                    return;
                }

                _friends = friends;
                _FriendsScrollView.SetDirty();
            }, 0);
        }

        //---------------
        // SCROLL VIEW
        //---------------
        public int CellCount()
        {
            return _friends.Count;
        }

        public string GetCellPath(int index)
        {
            return "Hail/2.0_MainHub/Guilds/FriendCell";
        }

        public void SetCell(int index, BELNEZA.Keystone.UI.ScrollViewCell cell)
        {
            FriendCellController controller = cell.GetComponent<FriendCellController>();
            if (controller != null)
            {
                // Each cell uses the FriendCell prefab and is filled from the matching leaderboard
                // entry.
                controller.Init(_friends[index]);
            }
        }

        public Vector2 GetCellSize(int index)
        {
            return Vector2.zero;
        }
    }
}
