// Game server stand-in: one Node process, HTTP and socket.io on one port on 127.0.0.1, answering every route and push the game client uses from in-memory state.
'use strict';
const http = require('http');
const { URL } = require('url');
const { Server } = require('socket.io');
const gd = require('./gamedata');
const state = require('./state');
const { table, route } = require('./routes');

require('./routes/user');
require('./routes/store');
require('./routes/match');
require('./routes/guild');
require('./routes/events');

const PORT = Number(process.env.PORT) || 3000;
const HOST = '127.0.0.1';
const BASE = 'http://' + HOST + ':' + PORT;

gd.load();

// ---------------------------------------------------------------- server errors on demand

// SERVER_ERRORS="/route=code[xN],..." (or POST /debug/errors {route, code, times} while running) makes the
// server answer that route with that error code, N times (every time when N is not given), as the live server
// answers an expired token (420), maintenance (430), a forced update (440), an invalid session (450) or an
// outage (5xx).
const ERROR_MESSAGES = { 420: 'ID_ERROR_TOKEN_EXPIRED', 430: 'ID_ERROR_MAINTENANCE_MODE', 440: 'ID_ERROR_FORCE_UPDATE', 450: 'ID_ERROR_INVALID_SESSION' };
const failures = new Map(); // route -> { code, times }
function setFailure(route, code, times) {
  if (!code) { failures.delete(route); return; }
  failures.set(route, { code: Number(code), times: times > 0 ? Number(times) : Infinity });
  console.log('ERRORS ' + route + ' answers ' + code + (times > 0 ? ' ' + times + ' time(s)' : ''));
}
for (const item of String(process.env.SERVER_ERRORS || '').split(',').filter(Boolean)) {
  const m = /^([^=]+)=(\d+)(?:x(\d+))?$/.exec(item.trim());
  if (m) setFailure(m[1], m[2], Number(m[3]) || 0);
}
route('POST', '/debug/errors', ctx => { setFailure(String(ctx.body.route), ctx.body.code, Number(ctx.body.times) || 0); return true; }, { auth: false });
function injectedFailure(path) {
  const f = failures.get(path);
  if (!f) return;
  if (--f.times <= 0) failures.delete(path);
  const outage = f.code >= 500;
  state.fail(f.code, ERROR_MESSAGES[f.code] || (outage ? 'ID_ERROR_SERVER_UNAVAIL' : 'ID_ERROR_PROCESSING_REQUEST'), outage ? { retriable: true, fatal: true } : undefined);
}

// ---------------------------------------------------------------- the shared dispatch

function lowerKeys(obj) {
  const out = {};
  if (obj && typeof obj === 'object') for (const k of Object.keys(obj)) out[k.toLowerCase()] = obj[k] == null ? obj[k] : String(obj[k]);
  return out;
}

// The reply envelope (BaseResponseWrapper): result plus the fields the client's after-response
// middleware copies (user, stat, inventory, cards, deck, headers, ts, gamedata).
function envelope(ctx, result, started) {
  const env = {
    result: result === undefined ? null : result,
    ts: Date.now(),
    res_id: state.nextId(),
    p_ms: Date.now() - started,
    gamedata: gd.info(BASE),
  };
  const u = ctx.user;
  const inc = ctx.include;
  if (u) {
    if (inc.user) env.user = state.publicUser(u);
    if (inc.stat) env.stat = u.stat;
    if (inc.inventory) env.inventory = u.inventory;
    if (inc.cards) env.cards = u.cards;
    if (inc.deck) env.deck = u.deck;
  }
  if (ctx.replyHeaders) env.headers = ctx.replyHeaders;
  return env;
}

// Runs one request; calls done(errorObject|null, envelope|null).
function dispatch(ctx, done) {
  const started = Date.now();
  const r = table.get(ctx.path);
  const token = ctx.headers['belneza-token'];
  ctx.user = state.byToken(token);
  if (ctx.user) { ctx.user.lastSeen = Date.now(); if (ctx.socket) state.bindSocket(ctx.user, ctx.socket); }
  ctx.include = {};
  ctx.after = [];
  let err = null;
  let env = null;
  try {
    injectedFailure(ctx.path);
    if (!r) state.fail(404, 'ID_ERROR_NOT_FOUND');
    // A missing or unknown session token is answered as an expired token (the client renews it).
    if (r.auth && !ctx.user) state.fail(420, 'ID_ERROR_TOKEN_EXPIRED');
    const result = r.handler(ctx);
    env = envelope(ctx, result, started);
  } catch (e) {
    if (!(e instanceof state.ApiError)) {
      console.log('ERROR ' + ctx.path + ': ' + (e && e.stack || e));
      e = new state.ApiError(400, 'ID_ERROR_PROCESSING_REQUEST');
    }
    err = e.toJSON();
  }
  console.log((ctx.socket ? 'SIO ' : 'HTTP ') + ctx.method + ' ' + ctx.path + ' user=' + (ctx.user ? ctx.user.id : '-') + (err ? ' -> ' + err.statusCode + ' ' + err.message : ''));
  done(err, env);
  if (!err) for (const f of ctx.after) setImmediate(() => { try { f(); } catch (e) { console.log('ERROR after ' + ctx.path + ': ' + (e && e.stack || e)); } });
}

// ---------------------------------------------------------------- HTTP

// Query values arrive URL-encoded, as the client escapes them; numbers and booleans are given
// back their type.
function queryBody(url) {
  const out = {};
  for (const [k, v] of url.searchParams) {
    if (v === 'True' || v === 'true') out[k] = true;
    else if (v === 'False' || v === 'false') out[k] = false;
    else if (v !== '' && /^-?\d+(\.\d+)?$/.test(v)) out[k] = Number(v);
    else out[k] = v;
  }
  return out;
}

function sendJson(res, status, obj) {
  const body = Buffer.from(JSON.stringify(obj), 'utf8');
  res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8', 'Content-Length': body.length });
  res.end(body);
}

// Files and the config answer: raw bodies, not the envelope.
function staticRoute(path, res) {
  // Config request: this server's own address (the client appends its paths to it).
  if (/^\/servers\/[^/]+\/[^/]+\.json$/.test(path)) { sendJson(res, 200, { server: BASE }); return true; }
  if (path === '/production.json') { sendJson(res, 200, { default: BASE }); return true; }
  let m = /^\/gamedata\/([0-9a-f]+)\/gamedata\.json$/.exec(path);
  if (m) {
    const c = gd.load();
    res.writeHead(200, { 'Content-Type': 'application/json', 'Content-Length': c.bytes.length });
    res.end(c.bytes);
    return true;
  }
  m = /^\/gamedata\/([0-9a-f]+)\/loc_([A-Za-z_-]+)\.json\.gzip$/.exec(path);
  if (m) {
    const z = gd.localizationGzip(m[2]);
    res.writeHead(200, { 'Content-Type': 'application/x-gzip', 'Content-Length': z.length });
    res.end(z);
    return true;
  }
  return false;
}

const server = http.createServer((req, res) => {
  const url = new URL(req.url, BASE);
  const path = url.pathname.length > 1 ? url.pathname.replace(/\/+$/, '') : url.pathname;
  const chunks = [];
  req.on('data', c => chunks.push(c));
  req.on('end', () => {
    if (staticRoute(path, res)) { console.log('HTTP ' + req.method + ' ' + path + ' user=-'); return; }
    let body = {};
    if (req.method === 'GET') body = queryBody(url);
    else if (chunks.length) {
      try { body = JSON.parse(Buffer.concat(chunks).toString('utf8')); } catch (e) { body = {}; }
    }
    const ctx = { method: req.method, path: path, transport: 'http', headers: lowerKeys(req.headers), body: body == null ? {} : body, socket: null };
    dispatch(ctx, (err, env) => {
      if (err) sendJson(res, err.statusCode >= 400 && err.statusCode < 600 ? err.statusCode : 400, { error: err, ts: Date.now(), res_id: state.nextId() });
      else sendJson(res, 200, env);
    });
  });
});

// ---------------------------------------------------------------- socket.io

// The client connects to <server>/socket.io/ (root namespace, WebSocket transport) and emits each
// request as event = path, one argument = the JSON text of {headers, body}, with an ack that gets
// [error, envelope].
const io = new Server(server, { path: '/socket.io', allowEIO3: true, cors: { origin: true }, pingInterval: 25000, pingTimeout: 60000 });
state.setIo(io);

io.on('connection', socket => {
  console.log('SIO connect ' + socket.id);
  socket.onAny((event, ...args) => {
    const ack = typeof args[args.length - 1] === 'function' ? args.pop() : null;
    let payload = args[0];
    if (typeof payload === 'string') { try { payload = JSON.parse(payload); } catch (e) { payload = {}; } }
    if (payload == null || typeof payload !== 'object') payload = {};
    const isEnvelope = !Array.isArray(payload) && ('headers' in payload || 'body' in payload);
    const ctx = {
      method: 'EMIT', path: event, transport: 'sio',
      headers: lowerKeys(isEnvelope ? payload.headers : {}),
      body: isEnvelope ? (payload.body == null ? {} : payload.body) : payload,
      socket: socket,
    };
    dispatch(ctx, (err, env) => { if (ack) ack(err, err ? null : env); });
  });
  socket.on('disconnect', reason => {
    console.log('SIO disconnect ' + socket.id + ' user=' + (socket.data.userId || '-') + ' (' + reason + ')');
    const uid = socket.data.userId;
    state.unbindSocket(socket);
    if (uid) require('./routes/match').onDisconnect(uid, socket);
  });
});

server.listen(PORT, HOST, () => {
  console.log('game server stand-in listening on ' + BASE + ' (HTTP and socket.io, path /socket.io), gamedata md5 ' + gd.load().hash);
});
