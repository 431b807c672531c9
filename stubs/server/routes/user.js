// Game server stand-in: accounts and sign-in (guest, token, e-mail, social), profile, device profile, heartbeat, push acks, analytics.
'use strict';
const crypto = require('crypto');
const { route } = require('../routes');
const state = require('../state');
const gd = require('../gamedata');

// The billing key header: the client base64-decodes it and XORs it with its own pass phrase
// before handing it to billing, so the server sends its key in that form.
const BILLING_PASS = 'XOR_KEY_PLACEHOLDER';
const BILLING_KEY = 'stand-in-billing-key';
const ANDROID_KEY = Buffer.from(Array.from(BILLING_KEY, (ch, i) => String.fromCharCode(ch.charCodeAt(0) ^ BILLING_PASS.charCodeAt(i % BILLING_PASS.length))).join(''), 'utf8').toString('base64');
const linkCodes = new Map(); // code -> { userId, expires }

function sha(text) { return crypto.createHash('sha1').update(String(text)).digest('hex').slice(0, 16); }
// The Google player id behind a server auth code: the sign-in stand-in's codes name it ("local-auth-<id>"), as
// Google's answer to the code would; the client compares it with the signed-in player's id.
function googleId(code) { return code ? String(code).replace(/^local-auth-/, '') : null; }

// A sign-in reply: the session token (stored by the client as its access token) and the billing
// key in headers, the account in user (and result), the stat before any game data is loaded.
function signIn(ctx, user) {
  state.countLogin(user);
  const token = ctx.reuseToken || state.issueToken(user);
  ctx.user = user;
  if (ctx.socket) state.bindSocket(user, ctx.socket);
  ctx.replyHeaders = { token: token, 'android-key': ANDROID_KEY };
  ctx.include.user = true;
  ctx.include.stat = true;
  return state.publicUser(user);
}

function body(ctx) { return ctx.body && typeof ctx.body === 'object' && !Array.isArray(ctx.body) ? ctx.body : {}; }

route('POST', '/user/guest', ctx => {
  const user = state.createUser(body(ctx), { guest: true });
  return { token: state.issueGuestToken(user) };
}, { auth: false });

route('POST', '/user/login/guest', ctx => {
  const user = state.byGuestToken(ctx.headers['belneza-guest-token']);
  // 404 tells the client to forget its guest token and create a new guest account.
  if (!user) state.fail(404, 'ID_ERROR_USER_NOT_FOUND', { silent: true });
  state.updateFromLogin(user, body(ctx));
  return signIn(ctx, user);
}, { auth: false });

route('POST', '/user/login/token', ctx => {
  const user = ctx.user;
  if (!user) state.fail(404, 'ID_ERROR_INVALID_TOKEN', { silent: true });
  state.updateFromLogin(user, body(ctx));
  ctx.reuseToken = ctx.headers['belneza-token'];
  return signIn(ctx, user);
}, { auth: false });

route('POST', '/user/login', ctx => {
  const b = body(ctx);
  const user = b.email ? state.find(u => u.profile.email === b.email && u.password === b.password) : null;
  if (!user) state.fail(404, 'ID_ERROR_INVALID_CREDENTIALS');
  state.updateFromLogin(user, b);
  return signIn(ctx, user);
}, { auth: false });

route('POST', '/user/register', ctx => {
  const b = body(ctx);
  if (!b.email || !b.password) state.fail(400, 'ID_ERROR_INVALID_CREDENTIALS');
  if (state.find(u => u.profile.email === b.email)) state.fail(409, 'ID_ERROR_EMAIL_IN_USE');
  const user = state.createUser(b, { guest: false, email: b.email });
  user.password = b.password;
  return signIn(ctx, user);
}, { auth: false });

// Social sign-in: the account linked to that identity, or a new one linked to it.
function social(ctx, field, id, name) {
  if (!id) state.fail(400, 'ID_ERROR_VALIDATING_' + field.toUpperCase());
  let user = state.find(u => u.profile[field] && u.profile[field].id === id);
  if (!user) {
    user = state.createUser(body(ctx), { guest: false });
    user.profile[field] = { id: id, token: null };
    if (name) user.profile.name = name;
  }
  state.updateFromLogin(user, body(ctx));
  return signIn(ctx, user);
}

route('POST', '/user/login/facebook', ctx => {
  const fb = body(ctx).facebook || {};
  return social(ctx, 'facebook', fb.token ? 'fb' + sha(fb.token) : null);
}, { auth: false });

route('POST', '/user/login/gamecenter', ctx => {
  const gc = body(ctx)._gcInfo || {};
  return social(ctx, 'gamecenter', gc.playerID, gc.alias);
}, { auth: false });

// Google Play sign-in finds only an account already linked to that Google identity (linking is
// /user/link/google); for any other it answers a silent 404 and the client goes on to its tokens
// or a new guest account.
route('POST', '/user/login/play', ctx => {
  const b = body(ctx);
  const id = googleId(b._gpToken);
  if (!id) state.fail(400, 'ID_ERROR_VALIDATING_GOOGLE');
  const user = state.find(u => u.profile.google && u.profile.google.id === id);
  if (!user) state.fail(404, 'ID_ERROR_USER_NOT_FOUND', { silent: true });
  state.updateFromLogin(user, b);
  return signIn(ctx, user);
}, { auth: false });

function link(ctx, field, id, token) {
  if (!id) state.fail(400, 'ID_ERROR_VALIDATING_' + field.toUpperCase());
  const other = state.find(u => u !== ctx.user && u.profile[field] && u.profile[field].id === id);
  // Silent: the client answers this conflict with its own account-switch popup.
  if (other) state.fail(409, 'ID_ERROR_ACCOUNT_ALREADY_LINKED', { silent: true });
  ctx.user.profile[field] = { id: id, token: token || null };
  ctx.user.profile.guest = false;
  ctx.include.user = true;
  return state.publicUser(ctx.user);
}

route('POST', '/user/connect/facebook', ctx => {
  const t = body(ctx).token;
  return link(ctx, 'facebook', t ? 'fb' + sha(t) : null, t);
});
route('POST', '/user/link/google', ctx => {
  const b = body(ctx);
  if (b.name) ctx.user.profile.name = b.name;
  return link(ctx, 'google', googleId(b._gpToken));
});
route('POST', '/user/link/gamecenter', ctx => {
  const gc = body(ctx)._gcInfo || {};
  return link(ctx, 'gamecenter', gc.playerID);
});

route('POST', '/user/set-nickname', ctx => {
  const nick = String(body(ctx).nickname || '').trim();
  if (!nick || nick.length > 32) state.fail(400, 'ID_ERROR_INVALID_NICKNAME');
  const other = state.byNickname(nick);
  if (other && other !== ctx.user) state.fail(409, 'ID_ERROR_NICKNAME_TAKEN');
  ctx.user.profile.nickname = nick;
  ctx.include.user = true;
  return state.publicUser(ctx.user);
});

route('GET', '/user/checkDailyRewards', ctx => {
  state.countLogin(ctx.user);
  ctx.include.user = true;
  ctx.include.stat = true;
  return state.publicUser(ctx.user);
});

route('POST', '/user/search', ctx => {
  const q = body(ctx);
  const name = String(q.nickname || '').toLowerCase();
  const out = [];
  for (const u of state.users.values()) {
    if (u === ctx.user || !u.profile.nickname) continue;
    if (name && u.profile.nickname.toLowerCase().indexOf(name) < 0) continue;
    if (u.stat.level < (Number(q.min_level) || 0)) continue;
    if (!q.already_in_guild && u.stat.guild_id) continue;
    out.push({ nickname: u.profile.nickname, trophies: String(u.stat.trophies), guild: u.stat.guild_name, level: u.stat.level, icon: u.stat.guild_icon, league: u.stat.league });
    if (out.length >= 50) break;
  }
  return { users: out };
});

route('POST', '/user/loadout', ctx => {
  const u = state.byNickname(body(ctx).nickname);
  if (!u) state.fail(404, 'ID_ERROR_USER_NOT_FOUND');
  const deck = u.deck.decks.find(d => d.id === u.deck.selected_deck) || u.deck.decks[0] || null;
  let fav = null;
  for (const [id, n] of Object.entries(u.counters)) if (id.indexOf('card:') === 0 && (!fav || n > u.counters['card:' + fav])) fav = id.slice(5);
  const highest = u.matches.reduce((m, x) => Math.max(m, x.player_trophies || 0), u.stat.trophies);
  return { user: state.publicUser(u), stat: u.stat, pvp: { h_trophies: highest, t_wins: u.stat.total_wins }, cards: u.cards.cards, deck: deck, favorite_card: fav };
});

route('GET', '/user/stat', ctx => { ctx.include.stat = true; return null; });
route('GET', '/stats', ctx => { ctx.include.stat = true; return ctx.user.stat; });

// Device profile: the render settings for the device the query describes (small memory or
// screen gets the low profile). The client asks before it has signed in, so no token is needed.
route('GET', '/user/getDeviceProfile', ctx => {
  const b = body(ctx);
  const ram = Number(b.ram) || 0;
  const pixels = Number(b.pixels) || 0;
  if (ctx.user) ctx.user.profile.device_config = { model: b.model || null, gpu: b.gpu || null, cpu: b.cpu || null, os: b.os || null, ram: ram, pixels: pixels };
  const low = (ram > 0 && ram < 1536) || (pixels > 0 && pixels < 1280 * 720);
  const q = low ? 'Low' : 'High';
  return {
    _id: 'profile_' + q,
    general_lowest: low, postfx_shadows: !low, postfx_planar_reflections: !low, postfx_fsaa: false,
    character_fresnel: !low, character_specular: !low, character_outline: true, character_normalmap: !low, character_reflections: !low,
    enviro_reflections: !low, enviro_fresnel: !low, enviro_specular: !low, enviro_normalmap: !low, enviro_fog: true,
    enviro_vertex_animation: !low, enviro_detail: q, postfx_bloom: !low, postfx_vignette: !low, postfx_distortion: !low,
    fx_trails: q, fx_flare: !low, fx_particles: q, system_quality: low ? 'Fastest' : 'Fantastic',
    screen_height: low ? '720' : '0', general_fps_target: '30',
  };
}, { auth: false });

route('POST', '/user/attribution', ctx => { ctx.user.attribution = body(ctx).attribution || null; return true; });

// The first registration is rewarded once with the hard currency the game data names (push_enable_hc_reward).
route('POST', '/user/set-push', ctx => {
  const p = ctx.user.profile;
  p.push_token = body(ctx).push_token || null;
  if (p.push_token && !p.push_reward) {
    p.push_reward = true;
    ctx.user.stat.premium += gd.constant('push_enable_hc_reward', 0);
    ctx.include.stat = true;
  }
  ctx.include.user = true;
  return null;
});

route('GET', '/user/getLinkAccountCode', ctx => {
  let code;
  do { code = String(100000 + crypto.randomInt(900000)); } while (linkCodes.has(code));
  if (ctx.user.linkCode) linkCodes.delete(ctx.user.linkCode);
  ctx.user.linkCode = code;
  linkCodes.set(code, { userId: ctx.user.id, expires: Date.now() + 300000 });
  return { access_code: code, expires_in: 300 };
});

// Using another device's code signs this device into that account (the reply carries its token).
route('POST', '/user/consumeLinkAccountCode', ctx => {
  const code = String(body(ctx).access_code || '');
  const entry = linkCodes.get(code);
  if (!entry || entry.expires < Date.now()) state.fail(404, 'ID_ERROR_INVALID_LINK_CODE');
  if (entry.userId === ctx.user.id) state.fail(409, 'ID_ERROR_SAME_ACCOUNT');
  const target = state.users.get(entry.userId);
  linkCodes.delete(code);
  target.linkCode = null;
  signIn(ctx, target);
  return true;
});

function rankOf(user) {
  const sorted = Array.from(state.users.values()).sort((a, b) => b.stat.trophies - a.stat.trophies);
  return sorted.indexOf(user) + 1;
}

route('POST', '/user/pvpInfo', ctx => {
  const d = new Date();
  const start = Date.UTC(d.getUTCFullYear(), d.getUTCMonth(), 1) / 1000;
  const end = Date.UTC(d.getUTCFullYear(), d.getUTCMonth() + 1, 1) / 1000;
  const season = (d.getUTCFullYear() - 2000) * 12 + d.getUTCMonth() + 1;
  const guilds = require('./guild');
  return { pvp_info_result: { currentSeason: season, start_time: start, end_time: end, user_rank: rankOf(ctx.user), guild_rank: guilds.rankOfUser(ctx.user) } };
});

route('GET', '/user/heartbeat', ctx => {
  ctx.user.lastSeen = Date.now();
  return { ts: Date.now() };
});

route('POST', '/user/ack', ctx => {
  const id = body(ctx)._msg_id_;
  return ctx.user.pending.delete(id);
});

// Telemetry events: counted per account and logged as received.
route('POST', '/analytics', ctx => {
  if (ctx.user) ctx.user.analytics += 1;
  console.log('ANALYTICS user=' + (ctx.user ? ctx.user.id : '-') + ' ' + JSON.stringify(body(ctx)));
  return null;
}, { auth: false });

module.exports = { rankOf, ANDROID_KEY };
