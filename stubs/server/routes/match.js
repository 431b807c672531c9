// Game server stand-in: matchmaking (live pairs, bots, training, FTE, direct codes), match relay (ready, actions, emotes, ticks), results, replays, history, spectating.
'use strict';
const crypto = require('crypto');
const { route } = require('../routes');
const state = require('../state');
const gd = require('../gamedata');
const T = gd.T;

const matches = new Map();     // match id -> match (finished ones are kept for replays, up to KEEP)
const queue = [];              // live match requests waiting for an opponent
const directCodes = new Map(); // match code -> { userId, deck, at }
const KEEP = 200;

function body(ctx) { return ctx.body && typeof ctx.body === 'object' && !Array.isArray(ctx.body) ? ctx.body : {}; }
function seed() { return crypto.randomInt(1, 0x7fffffff); }
function guild() { return require('./guild'); }
function store() { return require('./store'); }

// ---------------------------------------------------------------- player info

function userCardsFrom(user, list) {
  const owned = new Map(user.cards.cards.map(c => [c.id, c]));
  const out = [];
  for (const c of Array.isArray(list) ? list : []) {
    const id = typeof c === 'string' ? c : c && c.id;
    const mine = owned.get(id);
    if (mine) out.push({ id: mine.id, level: mine.level, acc: mine.acc });
  }
  return out;
}

function deckOf(user, index) {
  const d = user.deck.decks.find(x => x.id === Number(index)) || user.deck.decks.find(x => x.id === user.deck.selected_deck) || user.deck.decks[0];
  return d || { cards: [], towers: [], specials: [] };
}

// HailPlayerInfo (nickname, trophies, guild, slot, towers/specials/cards, requestId) with the
// PlayerInfo fields (name, level, guild_id) the older match service reads.
function playerInfo(user, req, slot, reqId) {
  let cards, towers, specials;
  if (Array.isArray(req)) { cards = userCardsFrom(user, req); towers = []; specials = []; } else {
    req = req || {};
    const deck = deckOf(user, req.selected_deck);
    cards = userCardsFrom(user, req.cards !== undefined ? req.cards : deck.cards);
    towers = userCardsFrom(user, req.tower !== undefined ? req.tower : deck.towers);
    specials = userCardsFrom(user, req.specials !== undefined ? req.specials : deck.specials);
  }
  const s = user.stat;
  return {
    nickname: user.profile.nickname || ('guest-' + user.profile.shash), trophies: s.trophies, guild_name: s.guild_name, guild_icon: s.guild_icon,
    slot: slot, towers: towers, specials: specials, cards: cards, requestId: reqId || null,
    name: user.profile.name || user.profile.nickname, level: s.level, guild_id: s.guild_id,
  };
}

// A bot plays a pvpdecks deck allowed in the player's league (else the player's own deck), at the
// player's average card level.
function botInfo(forUser, mine, slot) {
  const levels = mine.cards.concat(mine.towers).map(c => c.level);
  const level = levels.length ? Math.max(1, Math.round(levels.reduce((a, b) => a + b, 0) / levels.length)) : 1;
  const decks = gd.table('pvpdecks').filter(d => (Number(d.req) || 0) <= forUser.stat.league && Array.isArray(d.cards) && d.cards.length);
  const pick = decks.length ? decks[crypto.randomInt(decks.length)] : null;
  const asCards = ids => ids.filter(id => gd.card(id)).map(id => ({ id: id, level: level, acc: 0 }));
  const cards = pick ? asCards(pick.cards) : mine.cards.map(c => ({ id: c.id, level: level, acc: 0 }));
  let towers = pick && Array.isArray(pick.towers) && pick.towers.length ? asCards(pick.towers) : mine.towers.map(c => ({ id: c.id, level: level, acc: 0 }));
  if (!towers.length) towers = asCards(gd.releasedCards().filter(c => gd.cardType(c) === 'TOWER').map(c => c.id));
  const specials = mine.specials.map(c => ({ id: c.id, level: level, acc: 0 }));
  const name = 'Rival-' + crypto.randomBytes(2).toString('hex').toUpperCase();
  return {
    nickname: name, trophies: Math.max(0, forUser.stat.trophies + crypto.randomInt(-30, 31)), guild_name: null, guild_icon: null,
    slot: slot, towers: towers, specials: specials, cards: cards, requestId: null, name: name, level: forUser.stat.level, guild_id: null,
  };
}

// ---------------------------------------------------------------- matches

function activeMatchOf(user) {
  for (const m of matches.values()) if (!m.finished && m.players.some(p => p.userId === user.id && !p.complete)) return m;
  return null;
}

function newMatch(opts) {
  const m = {
    id: state.rid('m'), seed: seed(), async: !!opts.async, training: !!opts.training, fte: !!opts.fte, oneTime: !!opts.oneTime,
    createdAt: Date.now(), startedAt: 0, players: opts.players, uses: [], towers: [], lastActionId: null, actionCount: 0,
    spectators: new Set(), ticks: {}, finished: false, startTimer: null,
  };
  matches.set(m.id, m);
  if (matches.size > KEEP) {
    for (const [id, old] of matches) { if (old.finished) { matches.delete(id); break; } }
  }
  return m;
}

function playerOf(m, user) { return m.players.find(p => p.userId === user.id) || null; }
function others(m, user) { return m.players.filter(p => p.userId && p.userId !== user.id); }

function foundPayload(m, p) {
  const opp = m.players.find(x => x !== p);
  return { match_id: m.id, opponent: opp.info, playerData: p.info, seed: m.seed, match_async: m.async, one_time_match: m.oneTime };
}

function announce(m) {
  for (const p of m.players) if (p.userId) state.push(state.users.get(p.userId), 'matchFound', foundPayload(m, p), true);
}

function botMatch(user, info, mode) {
  const bot = { userId: null, slot: 1, info: botInfo(user, info, 1), ready: true, complete: true };
  info.slot = 0;
  return newMatch({ async: true, training: mode === 'train', fte: mode === 'fte', players: [{ userId: user.id, slot: 0, info: info, reqId: info.requestId }, bot] });
}

function removeQueued(user, reqId) {
  let removed = false;
  for (let i = queue.length - 1; i >= 0; i--) {
    if (queue[i].userId === user.id && (!reqId || queue[i].reqId === reqId)) {
      clearTimeout(queue[i].timer);
      queue.splice(i, 1);
      removed = true;
    }
  }
  return removed;
}

// An unfinished match the player walks away from counts as a loss for them.
function abandon(user) {
  const m = activeMatchOf(user);
  if (!m) return;
  const p = playerOf(m, user);
  p.complete = true;
  p.result = 0;
  for (const o of others(m, user)) state.push(state.users.get(o.userId), 'oppQuit', { match_id: m.id });
  finishIfDone(m);
}

function finishIfDone(m) {
  if (m.players.every(p => p.complete || !p.userId)) {
    m.finished = true;
    clearTimeout(m.startTimer);
    for (const p of m.players) if (p.userId) guild().notifyMatchStatus(state.users.get(p.userId), 0);
  }
}

// Ranked request: paired with the oldest other waiting player, else a bot after the wait.
function request(ctx, mode) {
  const u = ctx.user;
  const b = ctx.body;
  removeQueued(u);
  abandon(u);
  const reqId = state.rid('mr');
  const info = playerInfo(u, b, 0, reqId);
  if (!info.cards.length) state.fail(400, 'ID_ERROR_INVALID_DECK');
  const wait = gd.constant('pvp_bot_match_wait_seconds', 8);
  if (mode === 'ranked') {
    const other = queue.find(q => q.userId !== u.id && state.isOnline(state.users.get(q.userId)));
    if (other) {
      removeQueued(state.users.get(other.userId));
      other.info.slot = 0;
      info.slot = 1;
      const m = newMatch({ players: [{ userId: other.userId, slot: 0, info: other.info, reqId: other.reqId }, { userId: u.id, slot: 1, info: info, reqId: reqId }] });
      ctx.after.push(() => announce(m));
      return { m_req_id: reqId, b_id: m.id, wait_time: 0, direct_match: false };
    }
    const entry = { userId: u.id, reqId: reqId, info: info, at: Date.now(), timer: null };
    entry.timer = setTimeout(() => {
      const i = queue.indexOf(entry);
      if (i < 0) return;
      queue.splice(i, 1);
      announce(botMatch(u, info, 'ranked'));
    }, wait * 1000);
    queue.push(entry);
    return { m_req_id: reqId, b_id: null, wait_time: wait, direct_match: false };
  }
  const m = botMatch(u, info, mode);
  ctx.after.push(() => announce(m));
  return { m_req_id: reqId, b_id: m.id, wait_time: 0, direct_match: false };
}

// The older match service sends the team as a list of card ids and takes the match from the
// reply itself (an async match against a bot).
function legacyRequest(ctx, training) {
  const u = ctx.user;
  removeQueued(u);
  abandon(u);
  const info = playerInfo(u, ctx.body, 0, null);
  const m = botMatch(u, info, training ? 'train' : 'ranked');
  const p = m.players[0];
  return { match_id: m.id, seed: m.seed, opponent: m.players[1].info, playerData: p.info, async: true, isTrainer: !!training, venue: 'pvp_arena_merged' };
}

route('POST', '/match/request', ctx => Array.isArray(ctx.body) ? legacyRequest(ctx, false) : request(ctx, 'ranked'));
route('POST', '/match/request/fte', ctx => request(ctx, 'fte'));
route('POST', '/match/request/train', ctx => Array.isArray(ctx.body) ? legacyRequest(ctx, true) : request(ctx, 'train'));
route('POST', '/match/request/async', ctx => legacyRequest(ctx, false));

route('POST', '/match/cancel', ctx => {
  const b = body(ctx);
  return removeQueued(ctx.user, b.m_req_id || null);
});

function findMatch(ctx, allowFinished) {
  const b = body(ctx);
  const m = (b.match_id && matches.get(b.match_id)) || (!b.match_id ? activeMatchOf(ctx.user) : null);
  if (!m || !playerOf(m, ctx.user)) state.fail(404, 'ID_ERROR_MATCH_NOT_FOUND');
  if (m.finished && !allowFinished) state.fail(409, 'ID_ERROR_MATCH_FINISHED');
  return m;
}

function start(m) {
  if (m.startedAt) return;
  clearTimeout(m.startTimer);
  m.startedAt = Date.now() + gd.constant('pvp_start_delay_ms', 500);
  for (const p of m.players) if (p.userId) state.push(state.users.get(p.userId), 'startGame', { match_id: m.id, start_timestamp_ms: m.startedAt });
  // Guild members are offered a watch of a live match once it has started (a bot match relays nothing).
  if (!m.async) for (const p of m.players) if (p.userId) guild().notifyMatchStatus(state.users.get(p.userId), 1);
}

// Ready: the tower creation commands (each client records both sides' towers) are kept once, from
// the first player ready, for spectators; the match starts when every player is ready (or after
// pvp_ready_timeout_seconds), announced by startGame.
route('POST', '/match/ready', ctx => {
  const m = findMatch(ctx);
  const p = playerOf(m, ctx.user);
  const cmds = body(ctx).serialized_commands;
  if (Array.isArray(cmds) && !m.towers.length) for (const c of cmds) m.towers.push(c);
  p.ready = true;
  if (m.players.every(x => x.ready)) ctx.after.push(() => start(m));
  else if (!m.startTimer) m.startTimer = setTimeout(() => start(m), gd.constant('pvp_ready_timeout_seconds', 15) * 1000);
  return { match_id: m.id, start_timestamp_ms: m.startedAt };
});

// Actions get a server id and the id of the one before, go back to the sender in the reply and
// to both players and the spectators as pushes.
route('POST', '/match/act', ctx => {
  const m = findMatch(ctx);
  const b = body(ctx);
  m.actionCount += 1;
  const action = Object.assign({}, b, { match_id: m.id, action_id: String(m.actionCount), last_action_id: m.lastActionId });
  m.lastActionId = action.action_id;
  if (b.command && typeof b.command === 'object') {
    m.uses.push(Object.assign({}, b.command, { action_id: action.action_id, last_action_id: action.last_action_id }));
    if (b.command.card_id) state.countEvent(ctx.user, 'card:' + b.command.card_id);
  }
  // Both players hear each action at once, in the server's order, the sender too (before its reply): each client
  // runs the actions of one tick in the order it heard them.
  for (const p of m.players) if (p.userId) state.push(state.users.get(p.userId), 'pvpAction', action);
  ctx.after.push(() => { for (const s of m.spectators) state.pushSocket(s, '/spectate/match-action', action); });
  return action;
});

route('POST', '/match/send-tick', ctx => {
  const m = findMatch(ctx);
  m.ticks[playerOf(m, ctx.user).slot] = Number(body(ctx).current_tick) || 0;
  return null;
});

route('POST', '/match/emote', ctx => {
  const m = findMatch(ctx);
  const b = body(ctx);
  if (b.emote_id !== undefined || b.type !== undefined) {
    const msg = { type: b.type === undefined ? 0 : b.type, match_id: m.id, slot: Number(b.slot) || 0, emote_id: b.emote_id || null, spectators: m.spectators.size };
    ctx.after.push(() => {
      for (const o of others(m, ctx.user)) state.push(state.users.get(o.userId), '/match/message', msg);
      for (const s of m.spectators) state.pushSocket(s, '/match/message', msg);
    });
  } else {
    ctx.after.push(() => { for (const o of others(m, ctx.user)) state.push(state.users.get(o.userId), 'emote', { id: b.id, match_id: m.id }); });
  }
  return null;
});

// Older match service relays: target changes and connection checks go to the opponent.
const RELAY = { '/match/target': 'retarget', '/match/checkConnection': 'checkConnection', '/match/connectionVerified': 'connectionVerified' };
for (const [path, event] of Object.entries(RELAY)) {
  route('POST', path, ctx => {
    const m = findMatch(ctx);
    const b = body(ctx);
    const msg = { match_id: m.id };
    if (b.target !== undefined) msg.target = Number(b.target) || 0;
    ctx.after.push(() => { for (const o of others(m, ctx.user)) state.push(state.users.get(o.userId), event, msg); });
    return null;
  });
}

route('POST', '/match/forfeit', ctx => {
  const m = findMatch(ctx);
  m.forfeitBy = ctx.user.id;
  ctx.after.push(() => { for (const o of others(m, ctx.user)) state.push(state.users.get(o.userId), 'oppQuit', { match_id: m.id }); });
  return null;
});

route('GET', '/match/reconnect', ctx => {
  const m = activeMatchOf(ctx.user);
  if (!m || m.async) return null;
  return {
    _id: m.id, seed: m.seed, last_turn_count: m.actionCount, last_turn_index: 0, async: m.async, venue: 'pvp_arena_merged',
    actor_turn_counts: [], players: m.players.map(p => p.info), equipped_abilities: [], empowered_abilities: [], active_properties: [],
  };
});

function trophyDelta(result, training) {
  if (training) return 0;
  if (result === 1) return gd.constant('pvp_trophies_win', 30);
  if (result === 0) return -gd.constant('pvp_trophies_lose', 20);
  return 0;
}

// A win brings a PVP chest (a recipe of a PVP_CHEST product) while fewer than four are held, and
// the league's battle rewards.
function winDrops(user) {
  const drops = [];
  const chests = store().productsFor(user).filter(p => p.category === 'PVP_CHEST' && p.recipe_name);
  const held = chests.reduce((n, p) => n + store().ownedQty(user, p.recipe_name), 0);
  if (chests.length && held < 4) drops.push({ k: chests[user.stat.total_wins % chests.length].recipe_name, v: 1, type: T.Recipe });
  const league = gd.table('pvpleagues').find(l => Number(l.num) === user.stat.league);
  if (league) for (const r of state.rewardList(league.b_re)) drops.push({ k: r.k, v: r.v });
  return drops;
}

route('POST', '/match/complete', ctx => {
  const m = findMatch(ctx, true);
  const u = ctx.user;
  const p = playerOf(m, u);
  const b = body(ctx);
  if (p.complete) state.fail(409, 'ID_ERROR_MATCH_ALREADY_COMPLETED');
  const result = Number(b.result) || 0;
  const stars = Math.max(0, Number(b.stars) || 0);
  if (b.req_hash !== undefined) {
    const cards = b.cards && typeof b.cards === 'object' ? b.cards : {};
    const expect = crypto.createHash('sha256').update((b.match_id || '') + result + stars + JSON.stringify(cards)).digest('hex');
    if (expect !== b.req_hash) state.fail(400, 'ID_ERROR_INVALID_MATCH_RESULT');
  }
  p.complete = true;
  p.result = result;
  p.stars = stars;
  p.gameData = typeof b.game_data === 'string' ? b.game_data : null;
  p.lastTick = Number(b.last_tick) || 0;
  const s = u.stat;
  const delta = Math.max(-s.trophies, trophyDelta(result, m.training));
  s.trophies += delta;
  s.league = state.leagueFor(s.trophies);
  s.highest_league = Math.max(s.highest_league, s.league);
  let drops = [];
  if (!m.training) {
    state.countEvent(u, 'pvp_match');
    if (result === 1) {
      s.total_wins += 1;
      if (stars >= 3) s.total_three_stars_wins += 1;
      s.pvp_streak = Math.max(0, s.pvp_streak) + 1;
      state.countEvent(u, 'pvp_win');
      drops = winDrops(u);
      state.applyDrops(u, drops.map(d => gd.drop(d.k, d.v, d.type)));
      state.addXp(u, gd.constant('pvp_xp_win', 10));
    } else if (result === 0) s.pvp_streak = Math.min(0, s.pvp_streak) - 1;
    state.countEvent(u, 'pvp_stars', stars);
    u.stars = Math.min(gd.constant('pvp_star_chest_required_count', 10), u.stars + stars);
  }
  if (b.fav_card && b.fav_card.id) u.favCard = b.fav_card.id;
  const g = guild().guildOf(u);
  if (g && !m.training) g.score = (g.score || 0) + stars;
  const opp = m.players.find(x => x !== p);
  u.matches.unshift({
    id: m.id, player_id: u.id, player_stars: stars, opponent_stars: Number(b.opp_stars) || 0,
    player_name: p.info.nickname, opponent_name: opp.info.nickname,
    player_cards: p.info.cards, player_towers: p.info.towers, player_abilities: p.info.specials,
    opponent_cards: opp.info.cards, opponent_towers: opp.info.towers, opponent_abilities: opp.info.specials,
    player_guild_name: p.info.guild_name, opponent_guild_name: opp.info.guild_name, player_guild_icon: p.info.guild_icon, opponent_guild_icon: opp.info.guild_icon,
    player_trophies: s.trophies, opponent_trophies: opp.info.trophies, trophies_awarded: delta, ts: state.nowSec(), gamedata_version: gd.info('').version,
  });
  if (u.matches.length > 50) u.matches.length = 50;
  finishIfDone(m);
  ctx.after.push(() => store().checkAchievements(u));
  ctx.include.stat = true;
  ctx.include.inventory = true;
  return {
    match_id: m.id, drops: drops.map(d => ({ k: d.k, v: String(d.v) })), trophy_delta: delta, received: drops.length > 0, stars_received: stars,
    guild_pos: g ? guild().rankOfGuild(g) : 0, guild_score: g ? g.score || 0 : 0,
  };
});

route('POST', '/match/rejoin-match', ctx => {
  const b = body(ctx);
  const m = matches.get(b.match_id);
  if (!m || m.finished) state.fail(404, 'ID_ERROR_MATCH_NOT_FOUND');
  if (b.spectate) {
    if (ctx.socket) m.spectators.add(ctx.socket);
  } else {
    if (!playerOf(m, ctx.user)) state.fail(404, 'ID_ERROR_MATCH_NOT_FOUND');
    ctx.after.push(() => { for (const o of others(m, ctx.user)) state.push(state.users.get(o.userId), 'oppReconnected', { match_id: m.id }); });
  }
  return null;
});

route('POST', '/match/leave-room', ctx => {
  const m = matches.get(body(ctx).match_id);
  if (m && ctx.socket) m.spectators.delete(ctx.socket);
  return null;
});

function commandsOf(m) { return { create_tower_commands: m.towers, use_card_commands: m.uses }; }

route('POST', '/match/get-match-commands', ctx => {
  const m = matches.get(body(ctx).match_id);
  if (!m) state.fail(404, 'ID_ERROR_MATCH_NOT_FOUND');
  return commandsOf(m);
});

// Replays: a player's own matches, or a match shared in the player's guild chat.
function replayMatch(ctx) {
  const b = body(ctx);
  const m = matches.get(b.match_id);
  if (!m) state.fail(404, 'ID_ERROR_MATCH_NOT_FOUND');
  let owner = playerOf(m, ctx.user);
  if (!owner && b.guild_id && guild().sharedInGuild(ctx.user, b.guild_id, m.id)) owner = m.players.find(p => p.userId === b.user_id) || m.players[0];
  if (!owner) state.fail(403, 'ID_ERROR_REPLAY_NOT_ALLOWED');
  return { m: m, owner: owner };
}

// The commands a replay runs: those the side's client recorded in its game data (every tower and
// card of both sides, bots included), else the towers and actions the match relayed.
function replayCommands(m, gameData) {
  try {
    const cmds = JSON.parse(gameData).SerializedCommands;
    if (Array.isArray(cmds) && cmds.length) return cmds;
  } catch (e) { /* no game data */ }
  return m.towers.concat(m.uses);
}

route('POST', '/match/replay', ctx => {
  const { m, owner } = replayMatch(ctx);
  const side = body(ctx).opponent_team ? m.players.find(p => p !== owner) : owner;
  const gameData = side.gameData || owner.gameData || '';
  return { game_data: gameData, commands: replayCommands(m, gameData) };
});

function simResult(m) {
  const first = m.players.find(p => p.gameData) || m.players[0];
  return { game_data_p1: first.gameData || '', hashes: {}, snapshots: {}, last_tick: Math.max(0, ...m.players.map(p => p.lastTick || 0)) };
}
route('POST', '/match/sim', ctx => simResult(replayMatch(ctx).m));
route('POST', '/match/sim-snapshots', ctx => simResult(replayMatch(ctx).m));

route('GET', '/match/history', ctx => ({ matches: ctx.user.matches }));
route('GET', '/match/latest-matches', ctx => ctx.user.matches.slice(0, 10).map(x => x.id));

route('POST', '/match/revenge', ctx => {
  const b = body(ctx);
  const m = matches.get(b.match_id);
  if (!m || !playerOf(m, ctx.user)) state.fail(404, 'ID_ERROR_MATCH_NOT_FOUND');
  const opp = others(m, ctx.user)[0];
  if (!opp) state.fail(404, 'ID_ERROR_OPPONENT_NOT_FOUND');
  const msg = { match_id: m.id, message: String(b.message || ''), match_code: b.match_code || '' };
  // The match's room hears it: both players, the sender too (each client counts its own start).
  ctx.after.push(() => { for (const p of m.players) if (p.userId) state.push(state.users.get(p.userId), 'revengeMessage', msg); });
  return null;
});

route('POST', '/match/direct/request', ctx => {
  const b = body(ctx);
  for (const [code, e] of directCodes) if (e.userId === ctx.user.id || e.at < Date.now() - 120000) directCodes.delete(code);
  let code;
  do { code = crypto.randomBytes(3).toString('hex').toUpperCase(); } while (directCodes.has(code));
  directCodes.set(code, { userId: ctx.user.id, deck: b.selected_deck, at: Date.now() });
  return { match_code: code };
});

// A one-time live match between two players who agreed on it (direct code, guild friendly
// battle), each with their chosen (or selected) deck.
function friendlyMatch(host, guest, ctx, hostDeck, guestDeck) {
  removeQueued(host); removeQueued(guest);
  abandon(host); abandon(guest);
  const m = newMatch({ oneTime: true, players: [
    { userId: host.id, slot: 0, info: playerInfo(host, { selected_deck: hostDeck }, 0, null) },
    { userId: guest.id, slot: 1, info: playerInfo(guest, { selected_deck: guestDeck }, 1, null) },
  ] });
  ctx.after.push(() => announce(m));
  return m;
}

route('POST', '/match/direct/accept', ctx => {
  const b = body(ctx);
  const code = String(b.match_code || '').toUpperCase();
  const e = directCodes.get(code);
  if (!e) state.fail(404, 'ID_ERROR_INVALID_MATCH_CODE');
  if (e.userId === ctx.user.id) state.fail(409, 'ID_ERROR_OWN_MATCH_CODE');
  const host = state.users.get(e.userId);
  if (!host || !state.isOnline(host)) state.fail(404, 'ID_ERROR_OPPONENT_NOT_FOUND');
  directCodes.delete(code);
  friendlyMatch(host, ctx.user, ctx, e.deck, b.selected_deck);
  return null;
});

route('GET', '/match/spectate', ctx => {
  // The client names the player to watch by id under "nickname"; a nickname is taken as well.
  const who = body(ctx).nickname;
  const target = state.users.get(who) || state.byNickname(who);
  const m = target && activeMatchOf(target);
  if (!m) state.fail(404, 'ID_ERROR_MATCH_NOT_FOUND');
  if (!ctx.socket) state.fail(400, 'ID_ERROR_SOCKET_REQUIRED');
  m.spectators.add(ctx.socket);
  const p = playerOf(m, target);
  const count = { type: 1, match_id: m.id, slot: 0, emote_id: null, spectators: m.spectators.size };
  ctx.after.push(() => { for (const x of m.players) if (x.userId) state.push(state.users.get(x.userId), '/match/message', count); });
  return Object.assign(commandsOf(m), { match: foundPayload(m, p), slot: p.slot, start_ts: m.startedAt, spectators: m.spectators.size });
});

route('POST', '/match/leave-spectate', ctx => {
  const m = matches.get(body(ctx).match_id);
  if (m && ctx.socket && m.spectators.delete(ctx.socket)) {
    const count = { type: 1, match_id: m.id, slot: 0, emote_id: null, spectators: m.spectators.size };
    ctx.after.push(() => { for (const x of m.players) if (x.userId) state.push(state.users.get(x.userId), '/match/message', count); });
  }
  return null;
});

// A dropped connection: its spectating ends; a player with no connection left leaves the queue
// and their opponent hears oppDisconnected.
function onDisconnect(userId, socket) {
  for (const m of matches.values()) m.spectators.delete(socket);
  const u = state.users.get(userId);
  if (!u || state.isOnline(u)) return;
  removeQueued(u);
  const m = activeMatchOf(u);
  if (m) for (const o of others(m, u)) state.push(state.users.get(o.userId), 'oppDisconnected', { match_id: m.id });
}

module.exports = { onDisconnect, matches, activeMatchOf, friendlyMatch };
