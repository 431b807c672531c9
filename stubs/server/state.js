// Game server stand-in: the in-memory state (users, tokens, sockets, pushes) and the helpers that change a user's stat, inventory and cards.
'use strict';
const crypto = require('crypto');
const gd = require('./gamedata');
const T = gd.T;

const users = new Map();       // user id -> user
const tokens = new Map();      // access (session) token -> user id
const guestTokens = new Map(); // guest token -> user id
const sockets = new Map();     // user id -> Set of sockets
let io = null;
let counter = 0;
const PENDING_MS = 60000;

function rid(prefix) { return (prefix || '') + crypto.randomBytes(8).toString('hex'); }
function nowSec() { return Math.floor(Date.now() / 1000); }
function nextId() { counter += 1; return Date.now().toString(36) + '-' + counter; }

class ApiError extends Error {
  constructor(statusCode, message, extra) {
    super(message);
    this.statusCode = statusCode;
    this.extra = extra || {};
  }
  toJSON() {
    return Object.assign({ message: this.message, statusCode: this.statusCode, retriable: false, fatal: false, silent: false, ignore: false, retryDelaySeconds: 5 }, this.extra);
  }
}
function fail(statusCode, message, extra) { throw new ApiError(statusCode, message, extra); }

// ---------------------------------------------------------------- users

function startingStat() {
  const stat = {
    level: 1, xp: 0,
    soft: gd.constant('start_soft_currency', 1000),
    premium: gd.constant('start_premium_currency', 100),
    iap: 0, prism: gd.constant('start_prism_currency', 0), v_pts: 0,
    energy_pvp_recover: 0, energy_pvp_max: gd.constant('energy_pvp_max', 5),
    energy_pve_recover: 0, energy_pve_max: 0,
    guild_id: null, guild_name: null, guild_icon: null, guild_status: 0, guild_level: 1, guild_join: 0,
    total_wins: 0, total_three_stars_wins: 0, trophies: 0, donations: 0,
    league: 1, highest_league: 1, pve_energy_extra: 0, last_iap: 0, pvp_streak: 0,
  };
  const xp = gd.table('playerexperience').find(r => Number(r.level) === 1);
  if (xp) stat.energy_pve_max = Number(xp.e_pve_max) || 0;
  stat.league = leagueFor(0);
  stat.highest_league = stat.league;
  return stat;
}

// The league whose trophy requirement is the highest one reached; the first league below all.
function leagueFor(trophies) {
  const leagues = gd.table('pvpleagues').slice().sort((a, b) => (Number(a.req) || 0) - (Number(b.req) || 0));
  if (!leagues.length) return 1;
  let league = leagues[0];
  for (const l of leagues) if ((Number(l.req) || 0) <= trophies) league = l;
  return Number(league.num) || 1;
}

// The released cards of the starting league and below (a card's u is the league that unlocks it),
// and the hidden ones (d -2, held but never shown in the collection, such as the king tower).
function startingCards(userId) {
  const cards = gd.releasedCards().filter(c => (Number(c.u) || 0) <= leagueFor(0)).concat(gd.table('cards').filter(c => Number(c.d) === -2));
  const copies = gd.constant('start_card_copies', 0);
  return { _id: userId, cards: cards.map(c => ({ id: c.id, level: 1, acc: gd.cardType(c) === 'TOWER' || gd.cardType(c) === 'SPECIAL' ? 0 : copies })) };
}

// A deck from the first pvpdecks row when there is one, else from the owned cards: up to eight
// troops/buildings/spells; the hidden (king) tower, then the first other tower in both arena tower
// slots; the first special.
function startingDeck(userId, cards) {
  const owned = cards.cards.map(c => gd.card(c.id)).filter(Boolean);
  const preset = gd.table('pvpdecks')[0];
  const ownedTowers = owned.filter(c => gd.cardType(c) === 'TOWER');
  const arena = ownedTowers.filter(c => Number(c.d) !== -2).slice(0, 1).map(c => c.id);
  const towers = preset && Array.isArray(preset.towers) && preset.towers.length ? preset.towers.slice()
    : ownedTowers.filter(c => Number(c.d) === -2).map(c => c.id).concat(arena, arena);
  const specials = owned.filter(c => gd.cardType(c) === 'SPECIAL').slice(0, 1).map(c => c.id);
  const troops = preset && Array.isArray(preset.cards) && preset.cards.length ? preset.cards.slice(0, 8)
    : owned.filter(c => ['TOWER', 'SPECIAL'].indexOf(gd.cardType(c)) < 0).slice(0, 8).map(c => c.id);
  const decks = [0, 1, 2].map(i => ({ id: i, name: 'Deck ' + (i + 1), specials: specials.slice(), towers: towers.slice(), cards: troops.slice() }));
  return { _id: userId, selected_deck: 0, decks: decks };
}

function createUser(info, extra) {
  const id = rid('u');
  const shash = crypto.createHash('sha1').update(id).digest('hex').slice(0, 8);
  info = info || {};
  // A new account is named "Guest<id>#<code>" until the player picks a name (the client splits names at '#').
  const profile = {
    _id: id, name: info.name || null, nickname: 'Guest' + shash.slice(0, 4).toUpperCase() + '#' + shash.slice(4).toUpperCase(), sel_chr: null, email: info.email || null,
    tz: Number(info.tz) || 0, platform: info.platform || null, push_token: info.push_token || null,
    lang: info.lang || 'en', country: info.country || null, tags: [],
    facebook: null, gamecenter: null, google: null, device_config: info.device_config || null,
    guest: true, created_at: nowSec(), fy_id: shash, monthly_logins: 0, total_daily_logins: 0,
    shash: shash, push_reward: false,
  };
  Object.assign(profile, extra || {});
  const user = {
    id, profile, password: null, guestToken: null,
    stat: startingStat(),
    inventory: { id: id, gems: [], recipes: [], potions: [], tokens: [] },   // recipes: the chests start_chests names
    cards: startingCards(id),
    deck: null,
    settings: { lang: profile.lang, fte: [], rate: false, options: { music: 1, sfx: 1, ambience: 1 } },
    achievements: {},      // achievement id -> { progress, claimed }
    counters: {},          // event name -> count (drives achievement progress)
    gifts: [],
    matches: [],           // MatchInfo rows, newest first
    receipts: [], bought: {}, productTokens: {}, subscriptions: {},
    prismShop: null, stars: 0, eventPoints: 0, linkCode: null,
    lastLoginDay: null, pending: new Map(), analytics: 0, lastSeen: Date.now(), attribution: null,
    matchStatus: 0, dailyDonations: 0,
  };
  user.deck = startingDeck(id, user.cards);
  for (const c of String(gd.constant('start_chests', '')).split(',').filter(Boolean)) addItem(user.inventory.recipes, c.trim(), 1);
  users.set(id, user);
  return user;
}

function issueToken(user) {
  const t = rid('t');
  tokens.set(t, user.id);
  return t;
}
function issueGuestToken(user) {
  const t = rid('g');
  user.guestToken = t;
  guestTokens.set(t, user.id);
  return t;
}
function byToken(t) { const id = t && tokens.get(t); return id ? users.get(id) : null; }
function byGuestToken(t) { const id = t && guestTokens.get(t); return id ? users.get(id) : null; }
function byNickname(n) {
  if (!n) return null;
  for (const u of users.values()) if (u.profile.nickname === n) return u;
  return null;
}
function find(pred) { for (const u of users.values()) if (pred(u)) return u; return null; }

// Fields the client copies onto its device account: what it sent at sign-in.
function updateFromLogin(user, info) {
  if (!info || typeof info !== 'object') return;
  const p = user.profile;
  ['tz', 'platform', 'push_token', 'lang', 'country', 'device_config'].forEach(k => {
    if (info[k] !== undefined && info[k] !== null && info[k] !== '') p[k] = info[k];
  });
}

// Daily login counting: a first login on a new UTC day counts once and may bring a calendar gift.
function countLogin(user) {
  const day = new Date().toISOString().slice(0, 10);
  if (user.lastLoginDay === day) return false;
  const sameMonth = user.lastLoginDay && user.lastLoginDay.slice(0, 7) === day.slice(0, 7);
  user.lastLoginDay = day;
  user.profile.total_daily_logins += 1;
  user.profile.monthly_logins = sameMonth ? user.profile.monthly_logins + 1 : 1;
  const row = gd.table('dailyrewardcalender').find(r => Number(r.day) === user.profile.monthly_logins);
  if (row) {
    const items = rewardList(row.daily_reward || row.rewards || row.reward || (row.k ? [{ k: row.k, v: row.v }] : []));
    if (items.length) addGift(user, { subject: 'ID_DAILY_REWARD_SUBJECT', from: 'ID_DAILY_REWARD_FROM', message: 'ID_DAILY_REWARD_MESSAGE', type: 'daily_reward', items: items, args: [String(user.profile.monthly_logins)] });
  }
  return true;
}

function rewardList(raw) {
  if (!raw) return [];
  if (typeof raw === 'string') { try { raw = JSON.parse(raw); } catch (e) { return []; } }
  if (!Array.isArray(raw)) return [];
  return raw.filter(r => r && (r.k || r.key)).map(r => ({ k: r.k || r.key, v: Number(r.v !== undefined ? r.v : r.value) || 0 }));
}

function addGift(user, g) {
  user.gifts.push({
    _id: rid('gift'), _uid: rid('gu'), subject: g.subject || null, from: g.from || null, message: g.message || null,
    orig_items: g.items || [], timestamp: nowSec(), type: g.type || 'gift',
    payload: { user_rank: 0, guild_rank: 0, season: 0, product_id: g.productId || null, msg_args: g.args || [] },
  });
}

// ---------------------------------------------------------------- stat, inventory, cards

function spend(user, currencyType, amount) {
  amount = Math.max(0, Math.ceil(Number(amount) || 0));
  const s = user.stat;
  if (currencyType === T.SoftCurrency) {
    if (s.soft < amount) fail(400, 'ID_ERROR_NOT_ENOUGH_SOFT_CURRENCY');
    s.soft -= amount;
  } else if (currencyType === T.HardCurrency) {
    if (s.premium + s.iap < amount) fail(400, 'ID_ERROR_NOT_ENOUGH_HARD_CURRENCY');
    const fromPremium = Math.min(s.premium, amount);
    s.premium -= fromPremium;
    s.iap -= amount - fromPremium;
  } else if (currencyType === T.PrismCurrency) {
    if (s.prism < amount) fail(400, 'ID_ERROR_NOT_ENOUGH_PRISM_CURRENCY');
    s.prism -= amount;
  } else if (amount > 0) {
    fail(400, 'ID_ERROR_INVALID_CURRENCY');
  }
}

function addXp(user, xp) {
  const s = user.stat;
  s.xp += xp;
  const rows = gd.table('playerexperience').slice().sort((a, b) => Number(a.level) - Number(b.level));
  for (const r of rows) {
    const lvl = Number(r.level);
    if (lvl > s.level && s.xp >= (Number(r.exp_tot) || Number(r.exp_req) || Infinity)) {
      s.level = lvl;
      if (r.e_pve_max !== undefined) s.energy_pve_max = Number(r.e_pve_max) || s.energy_pve_max;
      applyDrops(user, rewardList(r.rewards).map(x => gd.drop(x.k, x.v)));
    }
  }
}

function listFor(user, type) {
  const inv = user.inventory;
  if (type === T.Gem) return inv.gems;
  if (type === T.Recipe || type === T.Chest) return inv.recipes;
  if (type >= T.XPPotion && type <= T.RevivePotion) return inv.potions;
  return null;
}

function addItem(list, id, qty) {
  let it = list.find(i => i.id === id);
  if (!it) { it = { id: id, qty: 0 }; list.push(it); }
  it.qty += qty;
  if (it.qty <= 0) list.splice(list.indexOf(it), 1);
}

function addCard(user, id, qty) {
  let c = user.cards.cards.find(x => x.id === id);
  if (!c) { c = { id: id, level: 1, acc: 0 }; user.cards.cards.push(c); }
  c.acc += qty;
}

// Applies drops ({type, key, value}) to the user's state. Keys resolve through items, then cards;
// an item row with its own item_id/amt stands for that many of the referenced thing.
function applyDrops(user, drops) {
  const s = user.stat;
  for (const d of drops || []) {
    const qty = Number(d.value) || 0;
    let type = Number(d.type) || (d.key ? gd.consumableType(d.key) : 0);
    if (!qty) continue;
    switch (type) {
      case T.SoftCurrency: s.soft += qty; break;
      case T.HardCurrency: s.premium += qty; break;
      case T.PrismCurrency: s.prism += qty; break;
      case T.TeamXP: addXp(user, qty); break;
      case T.Card: if (d.key) addCard(user, d.key, qty); break;
      default: {
        const list = listFor(user, type);
        if (list && d.key) addItem(list, d.key, qty);
      }
    }
  }
}

function dropsFromRewards(rewards) { return rewardList(rewards).map(r => gd.drop(r.k, r.v)); }

// Event counters drive achievement progress; daily achievements read the counters of the day.
function countEvent(user, name, n) {
  n = n === undefined ? 1 : n;
  user.counters[name] = (user.counters[name] || 0) + n;
  const day = new Date().toISOString().slice(0, 10);
  if (!user.daily || user.daily.day !== day) user.daily = { day: day, counters: {} };
  user.daily.counters[name] = (user.daily.counters[name] || 0) + n;
}

// ---------------------------------------------------------------- sockets and pushes

function setIo(server) { io = server; }

function bindSocket(user, socket) {
  if (!socket || !user) return;
  if (socket.data.userId && socket.data.userId !== user.id) {
    const old = sockets.get(socket.data.userId);
    if (old) old.delete(socket);
  }
  socket.data.userId = user.id;
  if (!sockets.has(user.id)) sockets.set(user.id, new Set());
  const set = sockets.get(user.id);
  if (!set.has(socket)) {
    set.add(socket);
    // Pushes the client has not acknowledged yet (within PENDING_MS) are sent again on its new
    // connection.
    for (const [msgId, p] of user.pending) {
      if (p.at < Date.now() - PENDING_MS) { user.pending.delete(msgId); continue; }
      socket.emit(p.event, null, { payload: p.payload, _msg_id_: msgId, _must_ack_: true });
    }
  }
}

function unbindSocket(socket) {
  const id = socket.data.userId;
  if (!id) return;
  const set = sockets.get(id);
  if (set) { set.delete(socket); if (!set.size) sockets.delete(id); }
}

function isOnline(user) { const s = sockets.get(user.id); return !!(s && s.size); }

// A push is [error, {payload, _msg_id_, _must_ack_}], as Client.On reads it. Must-ack pushes stay
// pending until /user/ack names them.
function push(user, event, payload, mustAck) {
  if (!user) return;
  const msgId = nextId();
  if (mustAck) {
    // A newer push of the same event replaces an unacknowledged older one.
    for (const [id, p] of user.pending) if (p.event === event) user.pending.delete(id);
    user.pending.set(msgId, { event: event, payload: payload, at: Date.now() });
  }
  const set = sockets.get(user.id);
  const n = set ? set.size : 0;
  if (set) for (const s of set) s.emit(event, null, { payload: payload, _msg_id_: msgId, _must_ack_: !!mustAck });
  console.log('PUSH ' + event + ' user=' + user.id + (n ? '' : ' (offline)'));
}

function pushSocket(socket, event, payload) {
  socket.emit(event, null, { payload: payload, _msg_id_: nextId(), _must_ack_: false });
  console.log('PUSH ' + event + ' socket=' + socket.id);
}

function publicUser(user) { return user.profile; }

module.exports = {
  users, tokens, ApiError, fail, rid, nowSec, nextId,
  createUser, issueToken, issueGuestToken, byToken, byGuestToken, byNickname, find, updateFromLogin, countLogin,
  leagueFor, spend, addXp, applyDrops, addCard, addItem, dropsFromRewards, rewardList, addGift, countEvent,
  setIo, bindSocket, unbindSocket, isOnline, push, pushSocket, publicUser, startingDeck,
  get io() { return io; },
};
