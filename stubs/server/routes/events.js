// Game server stand-in: timed events (list from the eventinfo table, event battles, event points leaderboard).
'use strict';
const crypto = require('crypto');
const { route } = require('../routes');
const state = require('../state');
const gd = require('../gamedata');

function body(ctx) { return ctx.body && typeof ctx.body === 'object' && !Array.isArray(ctx.body) ? ctx.body : {}; }

// An event row's own start/end (seconds) when it has them, else the current UTC week.
function window(row) {
  const d = new Date();
  const monday = Date.UTC(d.getUTCFullYear(), d.getUTCMonth(), d.getUTCDate() - ((d.getUTCDay() + 6) % 7)) / 1000;
  const start = Number(row.start !== undefined ? row.start : row.s);
  const end = Number(row.end !== undefined ? row.end : row.e);
  return { start: Number.isFinite(start) && start > 0 ? start : monday, end: Number.isFinite(end) && end > 0 ? end : monday + 7 * 86400 };
}

route('GET', '/events/list', ctx => ({ events: gd.table('eventinfo').map(r => Object.assign({ _id: r.id }, window(r))) }));

function nameOf(u) { return u.profile.nickname || ('guest-' + u.profile.shash); }
function standings() { return Array.from(state.users.values()).filter(u => u.eventPoints > 0).sort((a, b) => b.eventPoints - a.eventPoints); }

route('POST', '/events/match/request', ctx => {
  const u = ctx.user;
  const list = standings();
  const others = Array.from(state.users.values()).filter(x => x !== u);
  others.sort((a, b) => Math.abs(a.eventPoints - u.eventPoints) - Math.abs(b.eventPoints - u.eventPoints));
  const o = others[0];
  const opponent = o ? { _id: o.id, name: nameOf(o), rank: list.indexOf(o) + 1, level: o.stat.level, pts: o.eventPoints }
    : { _id: 'bot', name: 'Rival-' + crypto.randomBytes(2).toString('hex').toUpperCase(), rank: 0, level: u.stat.level, pts: u.eventPoints };
  u.eventBattle = { id: state.rid('eb'), chr: body(ctx).chr_id || null, opponent: opponent._id };
  return { battle_id: u.eventBattle.id, opponent: opponent };
});

route('POST', '/events/match/complete', ctx => {
  const u = ctx.user;
  if (!u.eventBattle) state.fail(404, 'ID_ERROR_BATTLE_NOT_FOUND');
  if (Number(body(ctx).battle_result) === 1) u.eventPoints += gd.constant('event_points_win', 10);
  u.eventBattle = null;
  return {};
});

route('GET', '/events/leaderboard/current', ctx => {
  const list = standings();
  return {
    position: list.indexOf(ctx.user) + 1,
    leaderboards: list.slice(0, 100).map((u, i) => ({ user_id: u.id, username: nameOf(u), position: i + 1 })),
  };
});
