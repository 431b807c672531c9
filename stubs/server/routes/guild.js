// Game server stand-in: guilds (membership, ranks, join requests, donations, friendly battles, shared replays), guild chat, leaderboards.
'use strict';
const { route } = require('../routes');
const state = require('../state');
const gd = require('../gamedata');
const T = gd.T;

const guilds = new Map(); // guild id -> guild
const LEADER = 1, CO_LEADER = 2, ELDER = 3, MEMBER = 4;
const MSG = { TEXT: 1, ASK_DONATION: 2, ASK_TO_JOIN: 3, JOINED_GUILD: 4, LEFT_GUILD: 5, USER_KICKED: 6, FRIENDLY_BATTLE: 7, PROMOTED: 8, DEMOTED: 9, SHARE_REPLAY: 10 };

function body(ctx) { return ctx.body && typeof ctx.body === 'object' && !Array.isArray(ctx.body) ? ctx.body : {}; }
function nick(u) { return u.profile.nickname || ('guest-' + u.profile.shash); }
function guildOf(user) { return user && user.stat.guild_id ? guilds.get(user.stat.guild_id) || null : null; }
function memberOf(g, user) { return g.members.find(m => m.userId === user.id) || null; }
function byNickOrId(name) { return state.byNickname(name) || state.users.get(name) || state.find(u => nick(u) === name); }

function trophiesOf(g) { return g.members.reduce((n, m) => n + ((state.users.get(m.userId) || { stat: { trophies: 0 } }).stat.trophies), 0); }
function ranked(list, score) { return list.slice().sort((a, b) => score(b) - score(a)); }
function rankOfGuild(g) { return ranked(Array.from(guilds.values()), trophiesOf).indexOf(g) + 1; }
function rankOfUser(user) { const g = guildOf(user); return g ? rankOfGuild(g) : 0; }

function view(g) {
  const leader = g.members.find(m => m.status === LEADER);
  return {
    _id: g._id, name: g.name, trophies: String(trophiesOf(g)), leader: leader ? nick(state.users.get(leader.userId)) : null,
    g_type: g.g_type, max_users: g.max_users, tot_users: g.members.length, message: g.message, icon: g.icon, region: g.region,
    min_points: g.min_points, online_users: g.members.filter(m => state.isOnline(state.users.get(m.userId))).length,
    global_pos: rankOfGuild(g), xp: g.xp, level: g.level, w_don: g.w_don,
  };
}

function infoResponse(g, user) {
  const v = g ? view(g) : null;
  return { guild: v, pos: v ? v.global_pos : 0, online: v ? v.online_users : 0, daily_donations: user.dailyDonations || 0 };
}

function setMembership(user, g, status) {
  const s = user.stat;
  if (g) {
    s.guild_id = g._id; s.guild_name = g.name; s.guild_icon = g.icon; s.guild_status = status; s.guild_level = g.level; s.guild_join = state.nowSec();
  } else {
    s.guild_id = null; s.guild_name = null; s.guild_icon = null; s.guild_status = 0; s.guild_level = 1; s.guild_join = 0;
  }
}

function requireMember(ctx) {
  const g = guildOf(ctx.user);
  if (!g) state.fail(404, 'ID_ERROR_GUILD_NOT_FOUND');
  return { g: g, me: memberOf(g, ctx.user) };
}

// ---------------------------------------------------------------- chat messages

// Messages are keyed by their timestamp (ms, unique within a guild), which the client uses as
// the message id.
function post(g, user, type, text, payload, extra) {
  const last = g.messages.length ? g.messages[g.messages.length - 1].msg._t : 0;
  const m = memberOf(g, user);
  const msg = {
    from: nick(user), msg: text || '', _t: Math.max(Date.now(), last + 1), room: g._id, type: type, status: m ? m.status : 0, _c: 0,
    payload: Object.assign({ u_don: user.stat.donations, u_lvl: user.stat.level, u_tro: user.stat.trophies, d_max: 0, i_id: null, total_i: 0, target_id: null, xp: 0, level: 0, match_data: null, replay_views: 0, approver_nickname: null }, payload || {}),
    _d_by: [], _d_nick: {},
  };
  const entry = Object.assign({ msg: msg, userId: user.id }, extra || {});
  g.messages.push(entry);
  if (g.messages.length > 200) g.messages.splice(0, g.messages.length - 200);
  return entry;
}

function broadcast(g, msg, exceptUser) {
  for (const m of g.members) if (!exceptUser || m.userId !== exceptUser.id) state.push(state.users.get(m.userId), '/chat/message-received', msg);
}

function messageById(g, id) {
  const e = g.messages.find(x => x.msg._t === Number(id));
  if (!e) state.fail(404, 'ID_ERROR_MESSAGE_NOT_FOUND');
  return e;
}

function chatReply(user, message) { return { message: message, daily_donations: user.dailyDonations || 0 }; }

// ---------------------------------------------------------------- guild routes

function applyFields(g, b) {
  if (b.g_type !== undefined) g.g_type = Number(b.g_type) === 1 ? 1 : 0;
  if (b.message !== undefined) g.message = String(b.message || '').slice(0, 256);
  if (b.icon !== undefined) g.icon = b.icon;
  if (b.region !== undefined) g.region = b.region;
  if (b.min_points !== undefined) g.min_points = Math.max(0, Number(b.min_points) || 0);
}

route('POST', '/guild', ctx => {
  const b = body(ctx);
  const u = ctx.user;
  if (guildOf(u)) state.fail(409, 'ID_ERROR_USER_ALREADY_IN_GUILD');
  const name = String(b.name || '').trim();
  if (!name || name.length > 32) state.fail(400, 'ID_ERROR_INVALID_GUILD_NAME');
  for (const g of guilds.values()) if (g.name.toLowerCase() === name.toLowerCase()) state.fail(409, 'ID_ERROR_GUILD_NAME_TAKEN');
  state.spend(u, T.SoftCurrency, gd.constant('guild_create_cost', 0));
  const g = { _id: state.rid('gd'), name: name, g_type: 0, max_users: gd.constant('guild_max_users', 50), message: '', icon: null, region: null, min_points: 0, xp: 0, level: 1, w_don: 0, score: 0, members: [], messages: [] };
  applyFields(g, b);
  guilds.set(g._id, g);
  g.members.push({ userId: u.id, status: LEADER, donations: 0, w_don: 0 });
  setMembership(u, g, LEADER);
  post(g, u, MSG.JOINED_GUILD, '');
  ctx.include.stat = true;
  return infoResponse(g, u);
});

route('POST', '/guild/update', ctx => {
  const { g, me } = requireMember(ctx);
  if (me.status > CO_LEADER) state.fail(403, 'ID_ERROR_NOT_ALLOWED');
  const b = body(ctx);
  if (b.name && String(b.name).trim() !== g.name) {
    const name = String(b.name).trim();
    for (const o of guilds.values()) if (o !== g && o.name.toLowerCase() === name.toLowerCase()) state.fail(409, 'ID_ERROR_GUILD_NAME_TAKEN');
    g.name = name.slice(0, 32);
  }
  applyFields(g, b);
  for (const m of g.members) { const mu = state.users.get(m.userId); mu.stat.guild_name = g.name; mu.stat.guild_icon = g.icon; }
  const v = view(g);
  ctx.after.push(() => { for (const m of g.members) if (m.userId !== ctx.user.id) state.push(state.users.get(m.userId), '/guild/update', v); });
  return v;
});

function join(g, u, status) {
  g.members.push({ userId: u.id, status: status, donations: 0, w_don: 0 });
  setMembership(u, g, status);
  const e = post(g, u, MSG.JOINED_GUILD, '');
  broadcast(g, e.msg, u);
}

route('POST', '/guild/join', ctx => {
  const b = body(ctx);
  const u = ctx.user;
  if (guildOf(u)) state.fail(409, 'ID_ERROR_USER_ALREADY_IN_GUILD');
  const g = guilds.get(b.guild);
  if (!g) state.fail(404, 'ID_ERROR_GUILD_NOT_FOUND');
  if (g.members.length >= g.max_users) state.fail(409, 'ID_ERROR_GUILD_FULL');
  if (u.stat.trophies < g.min_points) state.fail(403, 'ID_ERROR_NOT_ENOUGH_TROPHIES');
  if (g.g_type === 0) {
    join(g, u, MEMBER);
    ctx.include.stat = true;
  } else {
    // Ask-to-join guilds get a request in their chat; an elder or above approves it.
    if (g.messages.some(e => e.msg.type === MSG.ASK_TO_JOIN && e.userId === u.id && e.msg._c === 0)) state.fail(409, 'ID_ERROR_REQUEST_ALREADY_SENT');
    const e = post(g, u, MSG.ASK_TO_JOIN, String(b.msg || '').slice(0, 128), { target_id: nick(u) });
    ctx.after.push(() => broadcast(g, e.msg));
  }
  return infoResponse(g, u);
});

function leave(g, u, type, by) {
  const i = g.members.findIndex(m => m.userId === u.id);
  if (i < 0) return null;
  const wasLeader = g.members[i].status === LEADER;
  g.members.splice(i, 1);
  setMembership(u, null);
  if (!g.members.length) { guilds.delete(g._id); return null; }
  if (wasLeader) {
    const next = g.members.slice().sort((a, b) => a.status - b.status)[0];
    next.status = LEADER;
    state.users.get(next.userId).stat.guild_status = LEADER;
  }
  const e = post(g, by || u, type, '', { target_id: nick(u) });
  broadcast(g, e.msg);
  // A kicked member is no longer in the guild, but hears of the kick.
  if (by) state.push(u, '/chat/message-received', e.msg);
  return e.msg;
}

route('POST', '/guild/leave', ctx => {
  const { g } = requireMember(ctx);
  leave(g, ctx.user, MSG.LEFT_GUILD);
  ctx.include.stat = true;
  return null;
});

route('GET', '/guild/info', ctx => {
  const g = guilds.get(body(ctx).guild);
  if (!g) state.fail(404, 'ID_ERROR_GUILD_NOT_FOUND');
  return infoResponse(g, ctx.user);
});

route('GET', '/guild/user-info', ctx => { ctx.include.stat = true; return infoResponse(guildOf(ctx.user), ctx.user); });

function memberEntry(g, m, rank) {
  const u = state.users.get(m.userId);
  return {
    id: nick(u), rank: rank, trophies: u.stat.trophies, level: u.stat.level, ref_id: u.id,
    online_status: state.isOnline(u) ? 1 : 0, match_status: u.matchStatus || 0, status: m.status, donations: m.donations, score: m.score || 0,
  };
}

function guildLeaderboard(g, score) {
  const members = ranked(g.members, score);
  return {
    leaderboard: members.map((m, i) => Object.assign(memberEntry(g, m, i + 1), { score: score(m) })),
    weekly: [{ l_type: 'w_don', items: g.members.map(m => ({ ref_id: m.userId, score: m.w_don })) }],
  };
}

route('GET', '/guild/leaderboard', ctx => {
  const g = guilds.get(body(ctx).guild);
  if (!g) state.fail(404, 'ID_ERROR_GUILD_NOT_FOUND');
  return guildLeaderboard(g, m => (state.users.get(m.userId) || { stat: { trophies: 0 } }).stat.trophies);
});

route('POST', '/guild/search', ctx => {
  const q = body(ctx);
  // "*" (the client's empty name or region) matches every guild.
  const name = q.name === '*' ? '' : String(q.name || '').toLowerCase();
  if (q.region === '*') q.region = null;
  const list = Array.from(guilds.values()).filter(g =>
    (!name || g.name.toLowerCase().indexOf(name) >= 0) &&
    (!q.region || g.region === q.region) &&
    (!q.can_join || (g.members.length < g.max_users && ctx.user.stat.trophies >= g.min_points)) &&
    (!q.min_members || g.members.length >= q.min_members) &&
    (!q.max_members || g.members.length <= q.max_members) &&
    (!q.min_points || trophiesOf(g) >= q.min_points) &&
    (!q.level || g.level >= q.level));
  return { guilds: list.slice(0, 50).map(view) };
});

route('POST', '/guild/approve', ctx => {
  const { g, me } = requireMember(ctx);
  if (me.status > ELDER) state.fail(403, 'ID_ERROR_NOT_ALLOWED');
  const e = messageById(g, body(ctx).messageId);
  if (e.msg.type !== MSG.ASK_TO_JOIN || e.msg._c !== 0) state.fail(409, 'ID_ERROR_REQUEST_ALREADY_HANDLED');
  const requester = state.users.get(e.userId);
  e.msg.payload.approver_nickname = nick(ctx.user);
  // -1: the requester joined another guild meanwhile.
  if (guildOf(requester)) e.msg._c = -1;
  else {
    if (g.members.length >= g.max_users) state.fail(409, 'ID_ERROR_GUILD_FULL');
    e.msg._c = 1;
    join(g, requester, MEMBER);
    ctx.after.push(() => state.push(requester, '/guild/update', view(g)));
  }
  ctx.after.push(() => broadcast(g, e.msg, ctx.user));
  return chatReply(ctx.user, e.msg);
});

route('POST', '/guild/deny', ctx => {
  const { g, me } = requireMember(ctx);
  if (me.status > ELDER) state.fail(403, 'ID_ERROR_NOT_ALLOWED');
  const e = messageById(g, body(ctx).messageId);
  if (e.msg.type !== MSG.ASK_TO_JOIN) state.fail(409, 'ID_ERROR_REQUEST_ALREADY_HANDLED');
  g.messages.splice(g.messages.indexOf(e), 1);
  e.msg._c = -2;
  ctx.after.push(() => broadcast(g, e.msg, ctx.user));
  return chatReply(ctx.user, null);
});

route('POST', '/guild/kick', ctx => {
  const { g, me } = requireMember(ctx);
  const target = byNickOrId(body(ctx).targetId);
  const tm = target && memberOf(g, target);
  if (!tm) state.fail(404, 'ID_ERROR_USER_NOT_FOUND');
  if (me.status > ELDER || me.status >= tm.status) state.fail(403, 'ID_ERROR_NOT_ALLOWED');
  const msg = leave(g, target, MSG.USER_KICKED, ctx.user);
  return chatReply(ctx.user, msg);
});

function changeRank(ctx, up) {
  const { g, me } = requireMember(ctx);
  const target = byNickOrId(body(ctx).userId);
  const tm = target && memberOf(g, target);
  if (!tm) state.fail(404, 'ID_ERROR_USER_NOT_FOUND');
  const next = tm.status + (up ? -1 : 1);
  if (me.status > CO_LEADER || me.status >= tm.status || next < LEADER || next > MEMBER || (up && next <= me.status && me.status !== LEADER)) state.fail(403, 'ID_ERROR_NOT_ALLOWED');
  // Promoting to leader hands the leadership over.
  if (next === LEADER) { me.status = CO_LEADER; ctx.user.stat.guild_status = CO_LEADER; ctx.include.stat = true; }
  tm.status = next;
  target.stat.guild_status = next;
  const e = post(g, ctx.user, up ? MSG.PROMOTED : MSG.DEMOTED, '', { target_id: nick(target) });
  ctx.after.push(() => broadcast(g, e.msg));
  return null;
}
route('POST', '/guild/promote', ctx => changeRank(ctx, true));
route('POST', '/guild/demote', ctx => changeRank(ctx, false));

// The league's limit for the card's rarity: g_req (cards one request may collect), g_don (cards one
// member may give to one request); don_max caps a member's donations a day.
function leagueOf(user) { return gd.table('pvpleagues').find(l => Number(l.num) === user.stat.league) || {}; }
function leagueLimit(user, card, field, def) {
  const list = Array.isArray(leagueOf(user)[field]) ? leagueOf(user)[field] : [];
  const v = Number(list[Number(card.rarity) || 0]);
  return v > 0 ? v : def;
}

route('POST', '/guild/donation/ask', ctx => {
  const { g } = requireMember(ctx);
  const u = ctx.user;
  const id = body(ctx).itemId;
  const card = gd.card(id);
  if (!card || !u.cards.cards.some(c => c.id === id)) state.fail(404, 'ID_ERROR_CARD_NOT_FOUND');
  // One open request per member: an earlier one is closed. A request's _c counts the cards given.
  for (const e of g.messages) if (e.userId === u.id && e.msg.type === MSG.ASK_DONATION) e.closed = true;
  const e = post(g, u, MSG.ASK_DONATION, '', { i_id: id, d_max: leagueLimit(u, card, 'g_req', 10), total_i: 0 });
  ctx.after.push(() => broadcast(g, e.msg, u));
  return chatReply(u, e.msg);
});

function addGuildXp(g, xp) {
  g.xp += xp;
  for (const row of gd.table('guildexperience').slice().sort((a, b) => Number(a.level) - Number(b.level))) {
    const need = Number(row.xp_tot !== undefined ? row.xp_tot : row.exp_tot !== undefined ? row.exp_tot : row.xp);
    if (Number(row.level) > g.level && Number.isFinite(need) && g.xp >= need) g.level = Number(row.level);
  }
  for (const m of g.members) state.users.get(m.userId).stat.guild_level = g.level;
}

route('POST', '/guild/donation/send', ctx => {
  const { g, me } = requireMember(ctx);
  const u = ctx.user;
  const e = messageById(g, body(ctx).messageId);
  const p = e.msg.payload;
  if (e.msg.type !== MSG.ASK_DONATION || e.closed) state.fail(409, 'ID_ERROR_REQUEST_CLOSED');
  if (e.userId === u.id) state.fail(403, 'ID_ERROR_OWN_REQUEST');
  if (p.total_i >= p.d_max) state.fail(409, 'ID_ERROR_REQUEST_FULL');
  const card = gd.card(p.i_id) || {};
  if (e.msg._d_by.filter(h => h === u.profile.shash).length >= leagueLimit(u, card, 'g_don', 10)) state.fail(409, 'ID_ERROR_DONATION_LIMIT');
  if ((u.dailyDonations || 0) >= (Number(leagueOf(u).don_max) || Infinity)) state.fail(409, 'ID_ERROR_DAILY_DONATION_LIMIT');
  const mine = u.cards.cards.find(c => c.id === p.i_id);
  if (!mine || mine.acc < 1) state.fail(400, 'ID_ERROR_NOT_ENOUGH_CARDS');
  const requester = state.users.get(e.userId);
  mine.acc -= 1;
  state.addCard(requester, p.i_id, 1);
  const reward = gd.table('donationrewards').find(r => Number(r.donation_rarity) === (Number(card.rarity) || 0));
  u.stat.soft += reward ? Number(reward.donation_essence) || 0 : 0;
  if (reward) state.addXp(u, Number(reward.donation_xp) || 0);
  u.stat.donations += 1;
  u.dailyDonations = (u.dailyDonations || 0) + 1;
  me.donations += 1;
  me.w_don += 1;
  g.w_don += 1;
  addGuildXp(g, 1);
  state.countEvent(u, 'donation');
  p.total_i += 1;
  e.msg._c = p.total_i;
  e.msg._d_by.push(u.profile.shash);
  e.msg._d_nick[u.profile.shash] = nick(u);
  const v = view(g);
  ctx.after.push(() => {
    broadcast(g, e.msg, u);
    for (const m of g.members) state.push(state.users.get(m.userId), '/guild/update', v);
  });
  ctx.include.stat = true;
  return chatReply(u, e.msg);
});

route('POST', '/guild/friendly/request', ctx => {
  const { g } = requireMember(ctx);
  const u = ctx.user;
  for (const e of g.messages) if (e.userId === u.id && e.msg.type === MSG.FRIENDLY_BATTLE && e.msg._c === 0) e.msg._c = -1;
  const e = post(g, u, MSG.FRIENDLY_BATTLE, '', { target_id: null }, { chr: body(ctx).chr_id || null });
  ctx.after.push(() => broadcast(g, e.msg, u));
  return chatReply(u, e.msg);
});

route('POST', '/guild/friendly/cancel', ctx => {
  const { g } = requireMember(ctx);
  const e = messageById(g, body(ctx).messageId);
  if (e.msg.type !== MSG.FRIENDLY_BATTLE || e.userId !== ctx.user.id) state.fail(403, 'ID_ERROR_NOT_ALLOWED');
  if (e.msg._c === 0) e.msg._c = -1;
  ctx.after.push(() => broadcast(g, e.msg, ctx.user));
  return chatReply(ctx.user, e.msg);
});

// Accepting a friendly battle makes a one-time live match between the two members.
route('POST', '/guild/friendly/accept', ctx => {
  const { g } = requireMember(ctx);
  const e = messageById(g, body(ctx).messageId);
  if (e.msg.type !== MSG.FRIENDLY_BATTLE || e.msg._c !== 0) state.fail(409, 'ID_ERROR_FRIENDLY_BATTLE_EXPIRED');
  if (e.userId === ctx.user.id) state.fail(403, 'ID_ERROR_OWN_REQUEST');
  const host = state.users.get(e.userId);
  if (!state.isOnline(host)) state.fail(404, 'ID_ERROR_OPPONENT_NOT_FOUND');
  e.msg._c = 1;
  e.msg.payload.target_id = nick(ctx.user);
  require('./match').friendlyMatch(host, ctx.user, ctx);
  ctx.after.push(() => broadcast(g, e.msg, ctx.user));
  return null;
});

route('POST', '/guild/share-replay', ctx => {
  const { g } = requireMember(ctx);
  const b = body(ctx);
  const md = b.match_data && typeof b.match_data === 'object' ? b.match_data : null;
  if (!md || !md.id || !ctx.user.matches.some(m => m.id === md.id)) state.fail(404, 'ID_ERROR_MATCH_NOT_FOUND');
  const e = post(g, ctx.user, MSG.SHARE_REPLAY, String(b.message || '').slice(0, 256), { match_data: md, replay_views: 0 });
  ctx.after.push(() => broadcast(g, e.msg));
  return null;
});

function sharedInGuild(user, guildId, matchId) {
  const g = guilds.get(guildId);
  if (!g || !memberOf(g, user)) return false;
  const e = g.messages.find(x => x.msg.type === MSG.SHARE_REPLAY && x.msg.payload.match_data && x.msg.payload.match_data.id === matchId);
  if (e) e.msg.payload.replay_views += 1;
  return !!e;
}

route('POST', '/guild/message/send', ctx => {
  const { g } = requireMember(ctx);
  const text = String(body(ctx).msg || '').trim();
  const max = gd.constant('max_chat_message_length', 200) || 200;
  if (!text || text.length > max) state.fail(400, 'ID_ERROR_INVALID_MESSAGE');
  const e = post(g, ctx.user, MSG.TEXT, text);
  ctx.after.push(() => broadcast(g, e.msg, ctx.user));
  return chatReply(ctx.user, e.msg);
});

route('POST', '/chat/connect', ctx => {
  const { g } = requireMember(ctx);
  return { token: state.rid('chat'), last_msgs: g.messages.slice(-50).map(e => e.msg) };
});

route('POST', '/chat/disconnect', ctx => null);

// Guild members hear when a member enters (1) or leaves (0) a match.
function notifyMatchStatus(user, status) {
  if (!user) return;
  user.matchStatus = status;
  const g = guildOf(user);
  if (!g) return;
  for (const m of g.members) if (m.userId !== user.id) state.push(state.users.get(m.userId), '/guild/member-match-status', { nickname: nick(user), status: status });
}

// ---------------------------------------------------------------- leaderboards

function userEntry(u, rank) {
  return {
    id: nick(u), rank: rank, trophies: u.stat.trophies, level: u.stat.level, ref_id: u.id,
    online_status: state.isOnline(u) ? 1 : 0, match_status: u.matchStatus || 0,
    guild_id: u.stat.guild_id, guild_name: u.stat.guild_name, guild_icon: u.stat.guild_icon, fb_id: u.profile.facebook ? u.profile.facebook.id : null,
  };
}
function guildEntry(g, rank, score) {
  return { id: g._id, rank: rank, trophies: score, level: g.level, ref_id: g._id, online_status: 0, match_status: 0, guild_icon: g.icon, tot_users: g.members.length, max_users: g.max_users, guild_name: g.name };
}

function userBoard(me, filter, score) {
  const list = ranked(Array.from(state.users.values()).filter(filter), score);
  const entry = (u, i) => Object.assign(userEntry(u, i + 1), { trophies: score(u) });
  const idx = list.indexOf(me);
  return { user: idx >= 0 ? entry(me, idx) : entry(me, list.length), top: list.slice(0, 100).map(entry) };
}
function guildBoard(filter, score) {
  return { leaderboard: ranked(Array.from(guilds.values()).filter(filter), score).slice(0, 100).map((g, i) => guildEntry(g, i + 1, score(g))) };
}

const stars = u => u.counters.pvp_stars || 0;
const guildStars = g => g.score || 0;

route('GET', '/leaderboards/global/user', ctx => userBoard(ctx.user, () => true, u => u.stat.trophies));
route('GET', '/leaderboards/local/user', ctx => userBoard(ctx.user, u => u.profile.country === ctx.user.profile.country, u => u.stat.trophies));
route('GET', '/leaderboards/facebook', ctx => {
  if (!ctx.user.profile.facebook) state.fail(400, 'ID_ERROR_VALIDATING_FACEBOOK');
  return userBoard(ctx.user, u => !!u.profile.facebook, u => u.stat.trophies).top;
});
route('GET', '/leaderboards/global/guild', ctx => guildBoard(() => true, trophiesOf));
route('GET', '/leaderboards/local/guild', ctx => {
  const own = guildOf(ctx.user);
  const region = own ? own.region : ctx.user.profile.country;
  return guildBoard(g => !region || g.region === region, trophiesOf);
});
route('GET', '/leaderboards/global/user/rainbow', ctx => userBoard(ctx.user, () => true, stars));
route('GET', '/leaderboards/global/guild/rainbow', ctx => guildBoard(() => true, guildStars));
route('GET', '/leaderboards/rainbow/position', ctx => {
  const users = ranked(Array.from(state.users.values()), stars);
  const g = guildOf(ctx.user);
  return { positions: { user: users.indexOf(ctx.user) + 1, guild: g ? ranked(Array.from(guilds.values()), guildStars).indexOf(g) + 1 : 0 } };
});
route('GET', '/leaderboards/quest', ctx => {
  const b = body(ctx);
  const g = guilds.get(b.guildId) || guildOf(ctx.user);
  if (!g) state.fail(404, 'ID_ERROR_GUILD_NOT_FOUND');
  const row = gd.table('achievements').find(r => r.id === b.questId);
  let key = row ? Object.keys(typeof row.conditions === 'object' && row.conditions || {})[0] : null;
  key = key || 'pvp_win';
  return guildLeaderboard(g, m => (state.users.get(m.userId).counters[key] || 0));
});

module.exports = { guildOf, rankOfGuild, rankOfUser, notifyMatchStatus, sharedInGuild, guilds };
