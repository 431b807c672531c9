// Game server stand-in: game data from <repo>/assets/gamedata.json (served as is, with the MD5 the client checks) and lookups over its tables.
'use strict';
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');
const zlib = require('zlib');

// <repo>/assets/gamedata.json; GAMEDATA_FILE names another file (e.g. a test's own data).
const FILE = process.env.GAMEDATA_FILE ? path.resolve(process.env.GAMEDATA_FILE) : path.resolve(__dirname, '..', '..', 'assets', 'gamedata.json');

let cache = null; // { mtimeMs, bytes, hash, data, locGzip: {} }

// The client hashes the downloaded text (UTF-8 decoded, then UTF-8 encoded again) with MD5 and
// compares lowercase hex; the bytes served are that same re-encoded text, so both always agree.
function load() {
  let st;
  try { st = fs.statSync(FILE); } catch (e) { st = null; }
  if (cache && st && cache.mtimeMs === st.mtimeMs) return cache;
  if (cache && !st) return cache;
  let text = '{}';
  try { text = fs.readFileSync(FILE).toString('utf8'); } catch (e) { /* no file: empty data */ }
  const bytes = Buffer.from(text, 'utf8');
  let data = {};
  try { data = JSON.parse(text.charCodeAt(0) === 0xfeff ? text.slice(1) : text); } catch (e) {
    console.log('gamedata: ' + FILE + ' is not valid JSON: ' + e.message);
  }
  const hash = crypto.createHash('md5').update(bytes).digest('hex');
  cache = { mtimeMs: st ? st.mtimeMs : 0, bytes, hash, data, locGzip: {} };
  return cache;
}

function data() { return load().data; }

function table(name) {
  const t = data()[name];
  if (t && Array.isArray(t.items)) return t.items;
  if (Array.isArray(t)) return t;
  return [];
}

function constant(id, def) {
  const row = table('constant').find(r => String(r.id) === id);
  if (!row || row.value === undefined || row.value === null || row.value === '') return def;
  if (typeof def === 'number') {
    const n = Number(row.value);
    return Number.isFinite(n) ? n : def;
  }
  return row.value;
}

// Where the client downloads the file: the hash is part of the path, so a changed file gets a new
// URL (and with it a new client cache file).
function info(base) {
  const c = load();
  return { version: c.hash.slice(0, 12), hash: c.hash, url: base + '/gamedata/' + c.hash + '/gamedata.json' };
}

// The localization file sits next to the game data file (loc_<lang>.json.gzip): the rows of the
// table localization_<lang>, or of localization, gzipped, in the {pk, items} shape.
function localizationGzip(lang) {
  const c = load();
  lang = String(lang || 'en').toLowerCase();
  if (!c.locGzip[lang]) {
    const own = c.data['localization_' + lang];
    const src = own && Array.isArray(own.items) ? own : (c.data.localization || { pk: 'id', items: [] });
    c.locGzip[lang] = zlib.gzipSync(Buffer.from(JSON.stringify({ pk: src.pk || 'id', items: src.items || [] }), 'utf8'));
  }
  return c.locGzip[lang];
}

// Consumables.Types values the server deals with.
const T = {
  Card: 24, Chest: 2, SoftCurrency: 6, HardCurrency: 7, Ability: 3, TeamXP: 4, PrismCurrency: 8,
  Gem: 12, Recipe: 13, XPPotion: 14, PvEEnergyPotion: 15, PvPEnergyPotion: 16, TalentXPPotion: 17,
  RevivePotion: 18, InAppPurchase: 19,
};

function card(id) { return table('cards').find(c => c.id === id) || null; }
function item(id) { return table('items').find(i => i.id === id) || null; }

// Items first, then cards, as Consumables.FindItemByKey does; null when neither has the key.
function consumableType(key) {
  const it = item(key);
  if (it) return Number(it.type) || 0;
  if (card(key)) return T.Card;
  return 0;
}

function cardType(c) { return String(c && c.t !== undefined ? c.t : '').toUpperCase(); }
function isReleased(c) { const d = Number(c.d || 0); return d === 0 || (d > 0 && d * 1000 <= Date.now()); }

function releasedCards() { return table('cards').filter(isReleased); }

// Catalog rows keep their contents as a JSON list (or its text) of {id, value}.
function contents(raw) {
  if (!raw) return [];
  let list = raw;
  if (typeof raw === 'string') { try { list = JSON.parse(raw); } catch (e) { return []; } }
  return Array.isArray(list) ? list : [];
}

function drop(key, value, type) {
  return { type: type !== undefined ? Number(type) : consumableType(key), key: key, value: Number(value) || 0, bonus: 0 };
}

// Store products: rows of a "store" table when the game data has one (already in the Product
// shape), else one product per catalog row with its contents as the featured items.
function products() {
  const store = table('store');
  const rows = store.length ? store : table('catalog');
  return rows.map(r => {
    const id = r._id || r.product_id || r.id;
    const items = Array.isArray(r.items) ? r.items.map(d => drop(d.key || d.k || d.id, d.value !== undefined ? d.value : d.v, d.type))
      : contents(r.product_contents).map(c => drop(c.id, c.value));
    const cat = r.category ? String(r.category).toUpperCase() : 'ITEMS';
    const currency = r.currencyType !== undefined ? Number(r.currencyType) : (r.currency !== undefined ? Number(r.currency) : (r.ec_id ? T.InAppPurchase : T.SoftCurrency));
    return {
      _id: id,
      name: r.name || r.box_name || id,
      desc: r.desc || r.box_desc || r.product_desc || '',
      currencyType: currency,
      price: Number(r.price) || 0,
      gacha: !!r.gacha || cat === 'GACHA',
      one_time_only: !!r.one_time_only,
      tot_drops: Number(r.tot_drops) || items.length,
      prism: !!r.prism,
      prism_refresh: Number(r.prism_refresh) || 0,
      club: !!r.club,
      club_card_days: Number(r.club_card_days) || 0,
      bundle_id: currency === T.InAppPurchase ? (r.bundle_id || r.ec_id || id) : (r.bundle_id || null),
      items: items,
      token_refresh: Number(r.token_refresh) || 0,
      max_tokens: Number(r.max_tokens || (r.tokens && r.tokens.max)) || 0,
      expires: Number(r.expires) || 0,
      category: cat,
      recipe_name: r.recipe_name || null,
      guild_gifts: r.guild_gifts || null,
      payload: r.payload || null,
    };
  });
}

module.exports = { FILE, load, data, table, constant, info, localizationGzip, T, card, item, consumableType, cardType, releasedCards, contents, drop, products };
