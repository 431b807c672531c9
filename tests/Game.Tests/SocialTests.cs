/*
 * Drives the game's social features end to end, checking both the game client's own state and what
 * the server reports. Each test boots one game client to the hub through GameHost and plays typed
 * tap, type and wait commands on its UI. It then reads the client's singletons (ClientManager,
 * ChatManager, GuildTabController) and compares them with the server's view. Peer signs in further
 * guest accounts over plain HTTP, both to trigger the other side of an action (joins, kicks,
 * donations, requests) and to read results back. Replies and pushes land over later frames, so
 * Eventually and PlayWhen advance frames until a condition holds, and a command is played only
 * once the object it taps is shown. The one game client is shared through static singletons, so
 * every test boots the hub, directly or through BootAndCreateGuild, before it reads Stat or the
 * chat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using Hail;
using Hail.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Guilds, guild chat, moderation, donations, friendly battles, leaderboards, profiles and shared replays, played from
    /// the hub's chat and rankings tabs with the Player's typed commands. The other guild members are second accounts
    /// driven over HTTP against the server stand-in (the engine stand-in holds one game client per process).
    /// </summary>
    public class SocialTests
    {
        // ---- a second account, as another device's client signs in and calls the server ----
        sealed class Peer
        {
            /// <summary>
            /// One client is shared by all peers. Requests go out with the synchronous Send and
            /// block on .Result, so test code runs on one thread without awaits.
            /// </summary>
            static readonly HttpClient s_http = new HttpClient();
            /// <summary>
            /// Session token from the login reply. It stays null during the first guest call in
            /// SignIn, so that call goes out without the belneza-token header.
            /// </summary>
            string _token;
            public string Nickname;

            /// <summary>
            /// Sign-in takes two steps: POST /user/guest creates a guest account and returns its
            /// guest token, then /user/login/guest exchanges that for a session token and the
            /// account's nickname.
            /// </summary>
            public static Peer SignIn()
            {
                Peer p = new Peer();
                string guestToken = p.Call("POST", "/user/guest").GetProperty("token").GetString();
                // The login is built by hand rather than through Call: it needs the guest-token
                // header, and it reads headers and user from the envelope's top level, which Call
                // does not return (Call returns only "result").
                using (HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, GameServer.Address + "/user/login/guest"))
                {
                    req.Headers.Add("belneza-guest-token", guestToken);
                    req.Content = new StringContent("{}", Encoding.UTF8, "application/json");
                    // No error check here. A refused login has no "headers" property, so
                    // GetProperty throws KeyNotFoundException and the test fails at sign-in.
                    JsonElement env = JsonDocument.Parse(s_http.Send(req).Content.ReadAsStringAsync().Result).RootElement;
                    p._token = env.GetProperty("headers").GetProperty("token").GetString();
                    p.Nickname = env.GetProperty("user").GetProperty("nickname").GetString();
                }
                return p;
            }

            /// <summary>The reply's result; a refused request throws with the server's message.</summary>
            public JsonElement Call(string method, string path, object body = null)
            {
                // A null body is sent as an empty JSON object "{}", so every POST carries a JSON
                // object.
                string json = JsonSerializer.Serialize(body ?? new Dictionary<string, object>());
                string query = "";
                // For GET, each top-level property of the body becomes a query parameter with its
                // value escaped. For example, new { nickname = "Ann#12" } gives
                // "?nickname=Ann%2312". A GET with no body gets no query.
                if (method == "GET" && body != null)
                    query = "?" + string.Join("&", JsonDocument.Parse(json).RootElement.EnumerateObject().Select(e => e.Name + "=" + Uri.EscapeDataString(e.Value.ToString())));
                using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), GameServer.Address + path + query))
                {
                    if (_token != null) req.Headers.Add("belneza-token", _token);
                    // Only non-GET requests carry the JSON content; a GET carries its arguments in
                    // the query string built above.
                    if (method != "GET") req.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    // Clone detaches the root from its JsonDocument, so the returned "result"
                    // element stays readable on its own.
                    JsonElement env = JsonDocument.Parse(s_http.Send(req).Content.ReadAsStringAsync().Result).RootElement.Clone();
                    // A reply with an "error" member throws with the path and the server's
                    // message. The test then fails at the refused call, and callers only ever see
                    // "result".
                    if (env.TryGetProperty("error", out JsonElement err)) throw new InvalidOperationException(path + ": " + err.GetProperty("message").GetString());
                    return env.GetProperty("result");
                }
            }

            /// <summary>
            /// Creates a guild with this account as its creator and returns the new guild's _id.
            /// Region is always "CA" and the type goes out as g_type, 0 unless given.
            /// </summary>
            public string CreateGuild(string name, int type = 0)
            {
                return Call("POST", "/guild", new { name = name, g_type = type, region = "CA" }).GetProperty("guild").GetProperty("_id").GetString();
            }

            /// <summary>
            /// Joins over HTTP with a fixed message. What the server does with it (membership or a
            /// join request) depends on the guild's type.
            /// </summary>
            public void Join(string guildId) { Call("POST", "/guild/join", new { guild = guildId, msg = "hello" }); }

            /// <summary>The guild chat as it is sent on connecting.</summary>
            public List<JsonElement> Chat() { return Call("POST", "/chat/connect").GetProperty("last_msgs").EnumerateArray().ToList(); }

            /// <summary>
            /// A GET, so the nickname travels in the query string. The tests read guild_id and
            /// guild_status from this "stat" to see the server's record of the account.
            /// </summary>
            public JsonElement Stat() { return Call("GET", "/user/loadout", new { nickname = Nickname }).GetProperty("stat"); }

            /// <summary>A socket.io connection that carries one request: the server counts the account online.</summary>
            public void GoOnline()
            {
                // Reconnection is off, so a dropped connection is not retried during the test.
                SocketIOClient.SocketIO socket = new SocketIOClient.SocketIO(new Uri(GameServer.Address), new SocketIOClient.SocketIOOptions { Path = "/socket.io", Reconnection = false });
                socket.ConnectAsync().Wait();
                System.Threading.Tasks.TaskCompletionSource<bool> answered = new System.Threading.Tasks.TaskCompletionSource<bool>();
                // The socket request mirrors the HTTP envelope: the session token under headers
                // and an empty body.
                object request = new { headers = new Dictionary<string, string> { { "belneza-token", _token } }, body = new { } };
                socket.EmitAsync("/user/heartbeat", new object[] { request }, ack => { answered.TrySetResult(true); return System.Threading.Tasks.Task.CompletedTask; }).Wait();
                // Waits for the acknowledgement up to ten seconds. The bool from Wait is not
                // checked, so the method returns even if no ack came.
                answered.Task.Wait(10000);
            }
        }

        /// <summary>
        /// Appends the first six hex digits of a new Guid, for example "Knights3f9a1c". Distinct
        /// names let a search by name return a single guild, which SearchAndOpen depends on.
        /// </summary>
        static string UniqueName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        /// <summary>What the shown texts say.</summary>
        static List<string> Texts()
        {
            // Collects both TextMeshPro and legacy UI texts, only from components that are active
            // and enabled.
            List<string> texts = UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Where(t => t.isActiveAndEnabled).Select(t => t.text).ToList();
            texts.AddRange(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.isActiveAndEnabled).Select(t => t.text));
            return texts;
        }

        /// <summary>Whether a shown object of that script says the text.</summary>
        static bool ShownSays<T>(string text) where T : Component
        {
            // Exact text equality, looked for only under shown instances of T.
            // GetComponentsInChildren without includeInactive skips inactive children.
            return UnityEngine.Object.FindObjectsOfType<T>().Any(c => c.gameObject.activeInHierarchy &&
                (c.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text == text) || c.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == text)));
        }

        /// <summary>
        /// Read through the property on every use, so each check sees the client's latest stat
        /// rather than a copy.
        /// </summary>
        static UserStat Stat { get { return ClientManager.Instance.UserStat; } }

        /// <summary>Frames until the condition holds (what a reply or a push brings), within some seconds.</summary>
        static bool Eventually(Func<bool> condition, double seconds = 15)
        {
            // Only a timeout becomes false, so callers can wrap it in Assert.True. Any other
            // exception from the frames still fails the test.
            try { GameHost.RunUntil(condition, seconds); return true; }
            catch (TimeoutException) { return false; }
        }

        /// <summary>How many objects of that script are shown.</summary>
        static int Shown<T>() where T : Component
        {
            // Counts instances active in the hierarchy, so hidden pooled cells or closed windows
            // do not count.
            return UnityEngine.Object.FindObjectsOfType<T>().Count(c => c.gameObject.activeInHierarchy);
        }

        /// <summary>The typed commands, once what they tap is there (a reply or a push brings it).</summary>
        static void PlayWhen(Func<bool> ready, params string[] commands)
        {
            // Fails with the command list if the ready condition does not hold within Eventually's
            // default 15 seconds. The commands are played only after it does.
            Assert.True(Eventually(ready), "not shown for: " + string.Join(", ", commands));
            GameHost.Play(commands);
        }

        /// <summary>A first start to the hub, a guild created from the chat tab with the name typed; the game's player leads it.</summary>
        static string BootAndCreateGuild(string name, bool askToJoin = false)
        {
            // The hub menu's button at index 3 opens the chat tab. Without a guild it shows
            // creation, so GuildCreateController is awaited before typing.
            GameHost.BootToHub();
            GameHost.Play("tap btnglobalmenu(Clone)[3]", "wait 2");
            List<string> commands = new List<string> { "tap Create/_GuildName/_InputField", "type " + name };
            // One tap of the guild type's next button is the askToJoin choice; without it the
            // default type is kept.
            if (askToJoin) commands.Add("tap Create/_GuildType/_NextButton");
            commands.Add("tap Create/_CreateButton");
            PlayWhen(() => Shown<GuildCreateController>() == 1, commands.ToArray());
            // Waits for both the guild with the typed name and a non-empty chat, so callers can
            // rely on the chat being connected before a peer joins or a message is sent.
            Assert.True(Eventually(() => GuildTabController.CurrentGuild != null && GuildTabController.CurrentGuild.Name == name && ChatManager.Instance.Messages.Count > 0));
            // The id comes from the client's stat, which is also what peers pass to Join.
            return Stat.GuildId;
        }

        /// <summary>A finished match of the player's against the bot, through the game's own client (the battle itself is
        /// not played here): a training one, or a ranked win, which brings trophies.</summary>
        static string FinishAMatch(bool rankedWin)
        {
            string id = null;
            // A ranked request for a win, a training request otherwise, sent with the selected
            // deck's cards. The callback reads match_id without checking err.
            ClientManager.Instance.Client.At(rankedWin ? "/match/request" : "/match/request/train").Body(CardManager.Instance.SelectedDeck.Cards)
                .Post<OZResponseWrapper<Dictionary<string, object>>>((err, res) => id = (string)res.result["match_id"]);
            // The request and the completion are each waited for in turn; /match/complete needs
            // the id from the first reply.
            GameHost.RunUntil(() => id != null);
            bool completed = false;
            // result 1 with 3 stars and empty game data, reported as the player's own completion.
            ClientManager.Instance.Client.At("/match/complete").Body(new Dictionary<string, object> { { "match_id", id }, { "result", 1 }, { "stars", 3 }, { "game_data", "{}" } })
                .Post<BaseResponseWrapper>((err, res) => completed = err == null);
            // Returns the match id; the replay test checks that the shared replay refers to it.
            GameHost.RunUntil(() => completed);
            return id;
        }

        /// <summary>The chat tab's guild search by the typed name (with more criteria set first), and the guild found opened.</summary>
        static void SearchAndOpen(string name, params string[] criteria)
        {
            GameHost.Play("tap btnglobalmenu(Clone)[3]", "wait 2");
            // Any criteria taps go between typing the name and tapping search, for example the
            // can-join toggle in the full-guild test.
            PlayWhen(() => Shown<GuildSearchController>() == 1, new[] { "tap Search/_GuildNameInput/_InputField", "type " + name }.Concat(criteria).Concat(new[] { "tap Search/_SearchButton" }).ToArray());
            // Exactly one result cell, and it must show the name. Unique names make the single
            // cell the wanted guild.
            PlayWhen(() => Shown<GuildCellController>() == 1 && ShownSays<GuildCellController>(name), "tap guildcell(Clone)");
            Assert.True(Eventually(() => Shown<GuildInfoPopupController>() == 1));
        }

        static void PeerJoinsAndTheChatReloads(Peer peer, string guildId)
        {
            // Callers pass guilds created without askToJoin, so the join takes effect directly.
            peer.Join(guildId);
            // Waits until the client's chat has the peer's JOINED_GUILD message, so the client's
            // member list and chat include the peer before the test goes on.
            Assert.True(Eventually(() => ChatManager.Instance.Messages.Any(m => m.MessageType == GuildMessageTypes.JOINED_GUILD && m.From == peer.Nickname)));
        }

        // ---------------------------------------------------------------- guilds

        [Fact]
        public void AGuildCreatedFromTheChatTabIsLedByThePlayerWhoUpdatesItsSettings()
        {
            GameHost.BootToHub();
            // Soft currency before creation, compared after it to show the guild's cost of 100.
            long softBefore = Stat.SoftCurrency;
            string name = UniqueName("Knights");

            GameHost.Play("tap btnglobalmenu(Clone)[3]", "wait 2");
            PlayWhen(() => Shown<GuildCreateController>() == 1, "tap Create/_GuildName/_InputField", "type " + name, "tap Create/_ChangeBadgeButton");
            // Badge cell index 1 and location cell index 0 are picked after their lists fill (more
            // than one cell shown).
            PlayWhen(() => Shown<GuildBadgeCell>() > 1, "tap guildbadgecell(Clone)[1]", "tap Create/_LocationButton");
            PlayWhen(() => Shown<GuildLocationCell>() > 1, "tap guildlocationcell(Clone)[0]", "tap Create/_CreateButton");

            Assert.True(Eventually(() => GuildTabController.CurrentGuild != null));
            Guild guild = GuildTabController.CurrentGuild;
            Assert.Equal(name, guild.Name);
            // The picked badge gives an icon name with this prefix.
            Assert.StartsWith("pf_guild_icon_", guild.Icon);
            Assert.NotEqual("CA", guild.Region);
            // The player's stat makes them leader of the created guild.
            Assert.Equal(GuildUserStatus.LEADER, Stat.GuildUserStatus);
            Assert.Equal(softBefore - 100, Stat.SoftCurrency);
            Assert.Contains(name, Texts());

            GameHost.Play("tap GuildInfoGroup/_SettingsButton");
            // The settings' type next button switches the guild to ask-to-join; the typed
            // description is stored as the guild's Message.
            PlayWhen(() => Shown<GuildSettingsController>() == 1, "tap 6.6.1_GuildSettings/_GuildType/_NextButton",
                "tap 6.6.1_GuildSettings/_GuildDescription/_InputField", "type Only the brave",
                "tap 6.6.1_GuildSettings/_UpdateButton");

            Assert.True(Eventually(() => GuildTabController.CurrentGuild.GuildType == GuildTypes.ASK_TO_JOIN));
            Assert.Equal("Only the brave", GuildTabController.CurrentGuild.Message);
        }

        [Fact]
        public void AGuildFoundBySearchIsJoinedLeftAndAfterAKickJoinedAgain()
        {
            // The leader's guild exists on the server before the client boots, so the player's
            // first search finds it.
            Peer leader = Peer.SignIn();
            string name = UniqueName("Wolves");
            string guildId = leader.CreateGuild(name);
            GameHost.BootToHub();

            SearchAndOpen(name);
            GameHost.Play("tap 6.6_GuildInfo/_JoinButton");

            Assert.True(Eventually(() => GuildTabController.CurrentGuild != null));
            Assert.Equal(guildId, Stat.GuildId);
            Assert.Equal(GuildUserStatus.MEMBER, Stat.GuildUserStatus);
            // Two users: the leader peer and the player.
            Assert.Equal(2, GuildTabController.CurrentGuild.TotalUsers);

            GameHost.Play("tap GuildInfoGroup/_LeaveButton");
            // Leaving asks for confirmation; Button1 of the global popup confirms.
            PlayWhen(() => Shown<BELNEZA.Keystone.UI.AlertController>() == 1, "tap GlobalPopup/Button1");

            Assert.True(Eventually(() => GuildTabController.CurrentGuild == null));
            Assert.True(string.IsNullOrEmpty(Stat.GuildId));
            // The server's count is back to the leader alone.
            Assert.Equal(1, leader.Call("GET", "/guild/info", new { guild = guildId }).GetProperty("guild").GetProperty("tot_users").GetInt32());

            // Joined again and kicked by the leader: the game says the guild has changed, the tab shows the search again,
            // and the guild is joined once more.
            SearchAndOpen(name);
            GameHost.Play("tap 6.6_GuildInfo/_JoinButton");
            // Waits for the chat too, so the client has fully entered the guild before the leader
            // kicks it.
            Assert.True(Eventually(() => Stat.GuildId == guildId && ChatManager.Instance.Messages.Count > 0));
            // The kick names the player by nickname.
            leader.Call("POST", "/guild/kick", new { targetId = ClientManager.Instance.User.Nickname });
            // The alert that follows the kick is dismissed with Button1.
            PlayWhen(() => Shown<BELNEZA.Keystone.UI.AlertController>() == 1, "tap GlobalPopup/Button1");
            Assert.True(Eventually(() => GuildTabController.CurrentGuild == null && Shown<GuildSearchController>() == 1));
            Assert.True(string.IsNullOrEmpty(Stat.GuildId));
            SearchAndOpen(name);
            GameHost.Play("tap 6.6_GuildInfo/_JoinButton");
            Assert.True(Eventually(() => Stat.GuildId == guildId && GuildTabController.CurrentGuild != null));
        }

        [Fact]
        public void JoiningAFullGuildIsRefusedWithoutARequest()
        {
            Peer leader = Peer.SignIn();
            string name = UniqueName("Full");
            string guildId = leader.CreateGuild(name);
            // Forty-nine more accounts join (i runs 1 to 49), which with the leader makes 50
            // members, shown as "50/50".
            for (int i = 1; i < 50; i++) Peer.SignIn().Join(guildId);
            GameHost.BootToHub();

            // A full guild is found with "can join" set to no.
            SearchAndOpen(name, "tap Search/_CanJoin/_NextButton");
            // The can-join toggle in SearchAndOpen still lists the full guild, and its info popup
            // shows the full count.
            Assert.True(Eventually(() => Texts().Contains("50/50")));
            // The popup is kept so the check at the end shows it stays open after the refusal.
            GuildInfoPopupController info = WindowsManager.GetLayerComponent<GuildInfoPopupController>(UILayer.POPUP);
            Assert.Contains("50/50", Texts());

            // The callout shows for as long as its (blank) animation: looked for on every frame of the tap.
            bool refused = false;
            // Hand is stepped one command per frame here instead of through Play. The callout text
            // is checked on each frame and OR-ed into refused, so a callout shown only briefly is
            // still seen.
            Hand.Enqueue("tap 6.6_GuildInfo/_JoinButton");
            GameHost.RunUntil(() => { Hand.Step(); refused |= Texts().Contains("The guild is full"); return Hand.Idle; });
            // Extra time so a late join reply would have reached the stat before the checks below.
            GameHost.Play("wait 2");
            Assert.True(refused);
            Assert.True(string.IsNullOrEmpty(Stat.GuildId));
            Assert.True(info != null && info.gameObject.activeInHierarchy);
            // The server still has exactly 50 members, so no join took effect.
            Assert.Equal(50, leader.Call("GET", "/guild/info", new { guild = guildId }).GetProperty("guild").GetProperty("tot_users").GetInt32());
        }

        // ---------------------------------------------------------------- moderation

        [Fact]
        public void TheLeaderApprovesAndDeniesJoinRequestsAndPromotesDemotesAndKicksAMember()
        {
            // An ask-to-join guild, so each peer's Join arrives as a request cell in the leader's
            // chat.
            string guildId = BootAndCreateGuild(UniqueName("Hall"), askToJoin: true);
            Peer member = Peer.SignIn();
            Peer refused = Peer.SignIn();

            member.Join(guildId);
            // Accepting the request cell admits the member; the server's stat is then polled until
            // guild_id matches.
            PlayWhen(() => Shown<GuildChatJoinRequestController>() == 1, "tap chatjoinrequest(Clone)/_AcceptButton");
            Assert.True(Eventually(() => member.Stat().GetProperty("guild_id").ToString() == guildId));
            // The member list and the guild's member count both have the new member.
            Assert.True(Eventually(() => Shown<PlayerCellController>() == 2 && Texts().Contains("2/50")));
            // A freshly admitted member has guild_status 4 on the server. The promote and demote
            // steps below move it 4 to 3 to 2, then back to 3.
            Assert.Equal(4, member.Stat().GetProperty("guild_status").GetInt32());

            refused.Join(guildId);
            // Waits for the refused peer's own request cell, found by its display name, before
            // tapping reject.
            PlayWhen(() => Shown<GuildChatJoinRequestController>() == 1 && ShownSays<GuildChatJoinRequestController>(User.GetDisplayName(refused.Nickname)),
                "tap chatjoinrequest(Clone)/_RejectButton");
            // Read from the member's chat: no ASK_TO_JOIN message is left with _c 0, so both
            // requests have been decided.
            Assert.True(Eventually(() => !member.Chat().Any(m => m.GetProperty("type").GetInt32() == (int)GuildMessageTypes.ASK_TO_JOIN && m.GetProperty("_c").GetInt32() == 0)));
            // The refused account has a null guild_id on the server.
            Assert.Equal(JsonValueKind.Null, refused.Stat().GetProperty("guild_id").ValueKind);

            // The member's cell (the leader's is listed after it) opens its profile with the management buttons.
            Action<string> manage = button =>
            {
                // Each step waits for both member cells and for no profile popup from the previous
                // step. Cell index 0 is the member's, then the button is tapped and its
                // confirmation accepted with Button1.
                PlayWhen(() => Shown<PlayerCellController>() == 2 && WindowsManager.GetLayerComponent<PlayerInfoController>(UILayer.POPUP) == null, "tap playercell(Clone)[0]");
                Func<PlayerInfoController> info = () => WindowsManager.GetLayerComponent<PlayerInfoController>(UILayer.POPUP);
                // The button is looked up under the popup and must be active: which management
                // buttons show depends on the member's rank.
                PlayWhen(() => info() != null && info().transform.Find(button).gameObject.activeInHierarchy, "tap 6.7_PlayerInfo/" + button, "tap GlobalPopup/Button1");
            };
            Func<int> rank = () => member.Stat().GetProperty("guild_status").GetInt32();
            manage("_PromoteButton");
            Assert.True(Eventually(() => rank() == 3));
            manage("_PromoteButton");
            Assert.True(Eventually(() => rank() == 2));
            manage("_DemoteButton");
            Assert.True(Eventually(() => rank() == 3));
            manage("_KickButton");
            // The kick is seen as a USER_KICKED chat message naming the member, and on the server
            // as a null guild_id.
            Assert.True(Eventually(() => ChatManager.Instance.Messages.Any(m => m.MessageType == GuildMessageTypes.USER_KICKED && m.Payload.TargetId == member.Nickname)));
            Assert.Equal(JsonValueKind.Null, member.Stat().GetProperty("guild_id").ValueKind);
        }

        // ---------------------------------------------------------------- chat

        [Fact]
        public void AnApprovedRequestGivesTheNewMemberTheGuildChatBothWays()
        {
            Peer leader = Peer.SignIn();
            string name = UniqueName("Gate");
            // Type 1 makes joining go through a message popup and a request the leader approves.
            leader.CreateGuild(name, 1);
            GameHost.BootToHub();
            SearchAndOpen(name);
            GameHost.Play("tap 6.6_GuildInfo/_JoinButton");
            PlayWhen(() => Shown<InputMessagePopupController>() == 1, "tap AskToJoinMessagePopup/_Message/_InputField", "type Let me in", "tap AskToJoinMessagePopup/_ConfirmButton");
            // The last ASK_TO_JOIN message in the leader's chat. With none, LastOrDefault gives a
            // default JsonElement whose ValueKind is Undefined.
            Func<JsonElement> ask = () => leader.Chat().LastOrDefault(m => m.GetProperty("type").GetInt32() == (int)GuildMessageTypes.ASK_TO_JOIN);
            Assert.True(Eventually(() => ask().ValueKind != JsonValueKind.Undefined));
            GameHost.Play("wait 1");
            // A pending request does not make the player a member.
            Assert.True(string.IsNullOrEmpty(Stat.GuildId));
            // The approval names the request by its _t timestamp.
            leader.Call("POST", "/guild/approve", new { messageId = ask().GetProperty("_t").GetInt64() });

            // The guild tab shows the guild when it next asks the server (at most once a minute), and its chat connects.
            GameHost.Play("wait 61", "tap btnglobalmenu(Clone)[2]", "wait 1", "tap btnglobalmenu(Clone)[3]");
            Assert.True(Eventually(() => !string.IsNullOrEmpty(Stat.GuildId) && ChatManager.Instance.Messages.Count > 0 && Shown<GuildChatController>() == 1));
            // A message sent over HTTP by the leader is pushed to the client's chat; the reply
            // typed in the hub reaches the leader's chat.
            leader.Call("POST", "/guild/message/send", new { msg = "Welcome" });
            Assert.True(Eventually(() => ChatManager.Instance.Messages.Any(m => m.Message == "Welcome" && m.From == leader.Nickname)));
            GameHost.Play("tap Chat/_MessageInput", "type Thanks");
            Assert.True(Eventually(() => leader.Chat().Any(m => m.GetProperty("msg").GetString() == "Thanks")));
        }

        [Fact]
        public void AMessageTypedInTheGuildChatReachesTheOtherMemberAndTheirsShowsHere()
        {
            string guildId = BootAndCreateGuild(UniqueName("Talk"));
            Peer member = Peer.SignIn();
            PeerJoinsAndTheChatReloads(member, guildId);

            GameHost.Play("tap Chat/_MessageInput", "type Hello from the hub");
            Assert.True(Eventually(() => ChatManager.Instance.Messages.Any(m => m.Message == "Hello from the hub")));
            // Seen from the member's side: the typed message is in their chat, from the player's
            // nickname.
            Assert.Contains(member.Chat(), m => m.GetProperty("msg").GetString() == "Hello from the hub" && m.GetProperty("from").GetString() == ClientManager.Instance.User.Nickname);

            // The other member's message comes as a push to the room.
            member.Call("POST", "/guild/message/send", new { msg = "Hello back" });
            Assert.True(Eventually(() => ChatManager.Instance.Messages.Any(m => m.Message == "Hello back" && m.From == member.Nickname)));
            Assert.Contains("Hello back", Texts());
        }

        // ---------------------------------------------------------------- donations

        [Fact]
        public void CardsAreAskedForAndDonatedInTheChatAndTheDonationsAreShownOnTheNextStart()
        {
            // A member with an open request when the player joins.
            Peer member = Peer.SignIn();
            string name = UniqueName("Give");
            // The member creates the guild, so the player joins a guild whose only other member
            // already has an open card request.
            string guildId = member.CreateGuild(name);
            member.Call("POST", "/guild/donation/ask", new { itemId = "card_archers" });
            // A unique data directory for this client, reused for the second boot so that data
            // saved from this run is read by the next start.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            GameHost.BootToHub(dir);
            SearchAndOpen(name);
            GameHost.Play("tap 6.6_GuildInfo/_JoinButton");
            Assert.True(Eventually(() => Stat.GuildId == guildId && ChatManager.Instance.Messages.Count > 0));

            // The player's copies come from the first-time card choice, through the game's own service.
            bool chosen = false;
            // The first-time card choice gives the player copies of card_archers to donate.
            ClientManager.Instance.UserSettingsService.FTEChooseCard("card_archers", err => chosen = err == null);
            GameHost.RunUntil(() => chosen);
            int mine = CardManager.Instance.GetUserCardById("card_archers").Accumulated;
            // The member's accumulated copies of card_archers. First throws if the member has none
            // of that card.
            Func<int> membersCopies = () => member.Call("GET", "/user/cards").GetProperty("cards").EnumerateArray().First(c => c.GetProperty("id").GetString() == "card_archers").GetProperty("acc").GetInt32();
            int membersBefore = membersCopies();
            PlayWhen(() => Shown<GuildChatCardRequestController>() == 1, "tap chatdonationrequest(Clone)/_DonateButton");
            // After one donation, the member's request shows _c 1 in their chat.
            Assert.True(Eventually(() => member.Chat().Last(m => m.GetProperty("type").GetInt32() == (int)GuildMessageTypes.ASK_DONATION).GetProperty("_c").GetInt32() == 1));
            Assert.Equal(membersBefore + 1, membersCopies());

            // The player's own request, from the request window's first card.
            GameHost.Play("tap Chat/_RequestCardButton");
            Func<GuildRequestCardController> window = () => UnityEngine.Object.FindObjectOfType<GuildRequestCardController>();
            // The request window's rows fill before the tap; the first slot of row index 1 is
            // picked, then the card menu's request button.
            PlayWhen(() => window() != null && window().GetComponentsInChildren<LoadoutSlotController>().Length > 1, "tap cardrow(Clone)[1]/Slot0/charactercardslot(Clone)");
            PlayWhen(() => window().GetComponentsInChildren<CardMenuController>().Any(m => m.gameObject.activeInHierarchy), "tap _RequestButton");
            Func<ChatMessage> own = () => ChatManager.Instance.Messages.LastOrDefault(m => m.MessageType == GuildMessageTypes.ASK_DONATION && m.From == ClientManager.Instance.User.Nickname);
            Assert.True(Eventually(() => own() != null));
            ChatMessage ask = own();
            // The asked card is read from the message, since it depends on which card sits in that
            // slot.
            string asked = ask.Payload.ItemId;
            int before = CardManager.Instance.GetUserCardById(asked).Accumulated;
            // The member takes the asked card through the first-time choice, so they have copies
            // to donate.
            member.Call("POST", "/fte/choose-card", new { card_id = asked });
            // Two donations to the same request, named by its timestamp, which the checks below
            // count as 2.
            member.Call("POST", "/guild/donation/send", new { messageId = ask.Timestamp });
            member.Call("POST", "/guild/donation/send", new { messageId = ask.Timestamp });
            Assert.True(Eventually(() => CardManager.Instance.GetUserCardById(asked).Accumulated == before + 2));
            // The request cell shows the count against the payload's DonationMax, for example
            // "2/4" if the maximum is 4.
            Assert.True(Eventually(() => Texts().Contains("2/" + ask.Payload.DonationMax)));
            // Saved so the second boot from the same directory can show who donated.
            PlayerPrefs.Save();

            // The next start tells who gave what.
            GameHost.BootUntil(() => UnityEngine.Object.FindObjectOfType<DonationsReceivedNotificationController>() != null, dir);
            // The notification names the donor with the count, for example "Ann#12 x2".
            Assert.Contains(Texts(), t => t.Contains(member.Nickname + " x2"));
        }

        // ---------------------------------------------------------------- friendly battles

        [Fact]
        public void AFriendlyBattleIsRequestedAndCancelledInTheChatAndAMembersRequestAcceptedIntoAMatch()
        {
            string guildId = BootAndCreateGuild(UniqueName("Duel"));
            Peer member = Peer.SignIn();
            PeerJoinsAndTheChatReloads(member, guildId);
            // The pending-request group is captured once, so its activeSelf can be read directly
            // before and after the cancel.
            GameObject pending = UnityEngine.Object.FindObjectOfType<GuildChatController>().transform.Find("_FriendlyBattleGroup").gameObject;
            // The member's latest FRIENDLY_BATTLE message; its _c tracks the request's outcome: -1
            // after the cancel, 1 after acceptance.
            Func<JsonElement> lastRequest = () => member.Chat().LastOrDefault(m => m.GetProperty("type").GetInt32() == (int)GuildMessageTypes.FRIENDLY_BATTLE);

            GameHost.Play("tap Chat/_FriendlyBattleButton");
            PlayWhen(() => Shown<FriendlyBattlePopupController>() == 1, "tap 6.1.2.1_FriendlyBattlePopup/_FightButton");
            // The group shows as soon as the fight tap is played, before any reply.
            Assert.True(pending.activeSelf);
            // The request's reply names the message a cancel refers to.
            Assert.True(Eventually(() => ChatManager.Instance.Messages.Any(m => m.MessageType == GuildMessageTypes.FRIENDLY_BATTLE && m.From == ClientManager.Instance.User.Nickname)));
            GameHost.Play("tap Chat/_FriendlyBattleGroup/_CancelButton");
            // The cancel hides the group at once; the server's -1 is polled after.
            Assert.False(pending.activeSelf);
            Assert.True(Eventually(() => lastRequest().GetProperty("_c").GetInt32() == -1));

            // The other member's request (they are online), accepted from its chat cell: the match found is the one the hub
            // hands to the battle.
            member.GoOnline();
            // The member's request goes out with an empty chr_id; its message timestamp is used to
            // find it in the client's chat.
            long request = member.Call("POST", "/guild/friendly/request", new { chr_id = "" }).GetProperty("message").GetProperty("_t").GetInt64();
            Assert.True(Eventually(() => ChatManager.Instance.Messages.Any(m => m.Timestamp == request)));
            // Two cells: the player's cancelled request and the member's. Index 0, the newest, is
            // the member's.
            PlayWhen(() => Shown<GuildChatFriendlyBattleController>() == 2, "tap chatfriendlybattlerequest(Clone)[0]/_FightButton");
            // Accepting sets the PVP service's current match, with the member as the opponent.
            Assert.True(Eventually(() => ClientManager.Instance.HailPVPService.CurrentMatch != null));
            Assert.Equal(member.Nickname, ClientManager.Instance.HailPVPService.CurrentMatch.opponent.Nickname);
            Assert.Equal(1, lastRequest().GetProperty("_c").GetInt32());

            // The battle loads and, once the other member's client is ready too, starts against them.
            string match = ClientManager.Instance.HailPVPService.CurrentMatch.match_id;
            // The battle loads as PVP and waits in INTRO; it moves to RUNNING only after the
            // member reports ready for the same match_id.
            Assert.True(Eventually(() => HailGame.Instance != null && HailGame.Instance.GameState == HailGame.GameStates.INTRO));
            Assert.Equal(HailGame.GameTypes.PVP, HailGame.Instance.GameType);
            member.Call("POST", "/match/ready", new { match_id = match });
            Assert.True(Eventually(() => HailGame.Instance.GameState == HailGame.GameStates.RUNNING));
            Assert.Equal(member.Nickname, HailGame.Instance.GameData.Opponent.Nickname);
        }

        // ---------------------------------------------------------------- leaderboards and profiles

        [Fact]
        public void TheRankingsTabShowsPlayersGuildsFacebookFriendsAndTheGuildsWeeklyAndQuestBoards()
        {
            string name = UniqueName("Rank");
            BootAndCreateGuild(name);
            // A win brings the guild trophies.
            FinishAMatch(true);
            // Waits until the quest update is available, so the rankings tab has quest data to
            // list.
            Assert.True(Eventually(() => QuestManager.Instance.GetUpdatedQuest(true) != null));
            string me = User.GetDisplayName(ClientManager.Instance.User.Nickname);

            // The hub menu's button at index 4 is the rankings tab.
            GameHost.Play("tap btnglobalmenu(Clone)[4]");
            // The player's own place is pinned below the global players.
            Assert.True(Eventually(() => ShownSays<LeaderboardPlayerCell>(me)));
            // The guild's weekly donations and quest boards list its member.
            Assert.True(Eventually(() => ShownSays<QuestLeaderboardCellController>(me) && Texts().Contains("Wins")));

            GameHost.Play("tap _GuildsTab");
            // The board (the server's ranking, other players' guilds too) holds the guild with its member's trophies, and its rows show that ranking from the top.
            BELNEZA.Client.Service.GuildsLeaderboardResponse board = null;
            // The board is fetched through the client's own service, to compare the server's
            // ranking with the rows shown.
            ClientManager.Instance.GuildService.GetGlobalGuildLeaderboard((err, res) => board = res);
            GameHost.RunUntil(() => board != null);
            // The player is the guild's only member, so the guild's trophies equal the player's,
            // and they must be above zero.
            Assert.Contains(board.TopGuildsLeaderboardList, g => g.GuildName == name && g.Trophies == Stat.Trophies && Stat.Trophies > 0);
            // The first row shown is the top guild of the server's list, whichever guild that is.
            Assert.True(Eventually(() => ShownSays<LeaderboardGuildCell>(board.TopGuildsLeaderboardList[0].GuildName)));

            // Facebook friends: the device's account connects first.
            GameHost.Play("tap Friends/_ConnectGroup/_ConnectButton");
            // Connecting lists the player's own display name among the friends, and the user
            // record then has a Facebook entry.
            Assert.True(Eventually(() => ShownSays<FriendCellController>(me)));
            Assert.NotNull(ClientManager.Instance.User.Facebook);
        }

        [Fact]
        public void AMembersProfileShowsTheirLoadoutAndStats()
        {
            string name = UniqueName("Look");
            string guildId = BootAndCreateGuild(name);
            Peer member = Peer.SignIn();
            PeerJoinsAndTheChatReloads(member, guildId);
            // Member cell index 0 is the member's; the leader's is listed after it.
            PlayWhen(() => Shown<PlayerCellController>() == 2, "tap playercell(Clone)[0]");

            // The nickname is split on '#', for example "Ann#12" into "Ann" and "12". The profile
            // shows the name and "#12" as separate texts.
            string[] parts = member.Nickname.Split('#');
            Assert.True(Eventually(() => Texts().Contains("#" + parts[1])));
            List<string> shown = Texts();
            Assert.Contains(parts[0], shown);
            Assert.Contains("#" + parts[1], shown);
            Assert.Contains(name, shown);
            // "Member" is the rank label of a member who was neither promoted nor demoted.
            Assert.Contains("Member", shown);
            // The tower's stats, named.
            Assert.Contains("Hitpoints", shown);
            // The deck's cards, its second tower and its first special, as the deck display orders them.
            JsonElement deck = member.Call("GET", "/user/decks").GetProperty("decks")[0];
            // Card views expected: each deck card, plus one for any towers, plus one for any
            // specials. For example 8 cards, 2 towers and 1 special give 10.
            int shownCards = deck.GetProperty("cards").GetArrayLength() + (deck.GetProperty("towers").GetArrayLength() > 0 ? 1 : 0) + (deck.GetProperty("specials").GetArrayLength() > 0 ? 1 : 0);
            Assert.Equal(shownCards, UnityEngine.Object.FindObjectsOfType<UICharacterCardController>().Count(c => c.isActiveAndEnabled));
        }

        // ---------------------------------------------------------------- shared replays

        [Fact]
        public void AReplayFromTheMatchHistoryIsSharedToTheGuildChatAndOneSharedThereIsWatched()
        {
            string guildId = BootAndCreateGuild(UniqueName("Film"));
            Peer member = Peer.SignIn();
            PeerJoinsAndTheChatReloads(member, guildId);

            // One of the player's own finished matches, shared from the battle tab's match history.
            string mine = FinishAMatch(false);
            // The hub menu's button at index 2 is the battle tab, which holds the match history.
            GameHost.Play("tap btnglobalmenu(Clone)[2]", "tap _HistoryButton");
            PlayWhen(() => Shown<MatchHistoryCellController>() == 1, "tap historycell(Clone)/_ShareButton");
            // After sharing, the history is closed and the chat tab opened, so the shared cells
            // can be tapped later.
            PlayWhen(() => Shown<InputMessagePopupController>() == 1, "tap 9.1_ShareMessage/_Message/_InputField", "type Watch this",
                "tap 9.1_ShareMessage/_ConfirmButton", "tap 9.0_History/_CloseButton", "tap btnglobalmenu(Clone)[3]");
            Func<JsonElement> lastShared = () => member.Chat().LastOrDefault(m => m.GetProperty("type").GetInt32() == (int)GuildMessageTypes.SHARE_REPLAY);
            Assert.True(Eventually(() => lastShared().ValueKind != JsonValueKind.Undefined));
            JsonElement shared = lastShared();
            Assert.Equal("Watch this", shared.GetProperty("msg").GetString());
            // The shared payload's match_data carries the id of the player's finished match.
            Assert.Equal(mine, shared.GetProperty("payload").GetProperty("match_data").GetProperty("id").GetString());

            // The other member shares one of theirs; watching it from the chat (the newest cell is listed first) loads
            // the replay, which counts a view, and plays it in the battle.
            JsonElement cards = member.Call("GET", "/user/decks").GetProperty("decks")[0].GetProperty("cards");
            // The member's deck cards are posted as the request body, as the client does in
            // FinishAMatch.
            JsonElement found = member.Call("POST", "/match/request/train", cards);
            string theirs = found.GetProperty("match_id").GetString();
            // The completion carries replayable game data built from the member's match-found
            // reply; see RecordedGameData.
            member.Call("POST", "/match/complete", new { match_id = theirs, result = 1, stars = 2, game_data = RecordedGameData(found) });
            // The member shares the first entry of their match history.
            member.Call("POST", "/guild/share-replay", new { message = "Look", match_data = member.Call("GET", "/match/history").GetProperty("matches")[0] });
            // Two SHARE_REPLAY messages in the client's chat: the player's and the member's.
            Assert.True(Eventually(() => ChatManager.Instance.Messages.Count(m => m.MessageType == GuildMessageTypes.SHARE_REPLAY) == 2));
            PlayWhen(() => Shown<GuildChatShareReplayController>() == 2, "tap chatshare(Clone)[0]/_WatchButton");
            // Watching counts one view, seen in the payload's replay_views in the member's chat.
            Assert.True(Eventually(() => lastShared().GetProperty("payload").GetProperty("replay_views").GetInt32() == 1));
            // Loading a replay can take longer, so this waits up to 60 seconds for a running
            // REPLAY game.
            Assert.True(Eventually(() => HailGame.Instance != null && HailGame.Instance.GameType == HailGame.GameTypes.REPLAY && HailGame.Instance.GameState == HailGame.GameStates.RUNNING, 60));
            Assert.Equal(theirs, HailGame.Instance.GameData.MatchId);
        }

        /// <summary>The game data a client records of its match (HailGame.GetHailGameData): the battle's data as the game builds
        /// it for the match found, as a replay; no commands, since this second account plays no battle.</summary>
        static string RecordedGameData(JsonElement found)
        {
            // The match-found reply is deserialized with Newtonsoft into the game's own response
            // type, then turned into battle data by the game's builder.
            HailMode.HailData data = HailMode.BuildDataFromResponse(Newtonsoft.Json.JsonConvert.DeserializeObject<HailMatchFoundResponse>(found.GetRawText()));
            data.GameType = HailGame.GameTypes.REPLAY;
            // An empty command list, so the replay carries the match set-up but no recorded
            // actions.
            data.SerializedCommands = new List<BELNEZA.Simulation.BaseAISystemCommand>();
            return Newtonsoft.Json.JsonConvert.SerializeObject(data);
        }
    }
}
