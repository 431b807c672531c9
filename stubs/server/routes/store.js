// Game server stand-in: inventory, settings and FTE, cards and decks, achievements and quests, gifts, store, products, chests and the prism shop.
'use strict';
const crypto = require('crypto');
const { route } = require('../routes');
const state = require('../state');
const gd = require('../gamedata');
const T = gd.T;

function body(ctx) { return ctx.body && typeof ctx.body === 'object' && !Array.isArray(ctx.body) ? ctx.body : {}; }
function endOfDay() { const d = new Date(); return Date.UTC(d.getUTCFullYear(), d.getUTCMonth(), d.getUTCDate() + 1) / 1000; }
function endOfWeek() { const d = new Date(); return Date.UTC(d.getUTCFullYear(), d.getUTCMonth(), d.getUTCDate() + 7 - d.getUTCDay()) / 1000; }

// ---------------------------------------------------------------- inventory

route('GET', '/inventory', ctx => {
  // The first call after the game data download: the card collection and decks come with it.
  ctx.include.inventory = true;
  ctx.include.cards = true;
  ctx.include.deck = true;
  return ctx.user.inventory;
});

function ownedQty(user, id) {
  const inv = user.inventory;
  for (const list of [inv.gems, inv.recipes, inv.potions]) { const it = list.find(i => i.id === id); if (it) return it.qty; }
  return 0;
}
function take(user, id, qty) {
  const type = gd.consumableType(id) || T.Recipe;
  const inv = user.inventory;
  const list = [inv.gems, inv.recipes, inv.potions].find(l => l.some(i => i.id === id)) || inv.recipes;
  if (ownedQty(user, id) < qty) state.fail(400, 'ID_ERROR_NOT_ENOUGH_ITEMS');
  state.addItem(list, id, -qty);
  return type;
}

route('POST', '/inventory/sell', ctx => {
  const b = body(ctx);
  const qty = Number(b.qty) || 0;
  if (qty <= 0) state.fail(400, 'ID_ERROR_INVALID_QUANTITY');
  const row = gd.item(b.item_id) || gd.table('gems').find(g => g.id === b.item_id);
  if (!row) state.fail(404, 'ID_ERROR_ITEM_NOT_FOUND');
  take(ctx.user, b.item_id, qty);
  ctx.user.stat.soft += (Number(row.sell_value) || 0) * qty;
  ctx.include.stat = true;
  ctx.include.inventory = true;
  return ctx.user.inventory;
});

route('POST', '/inventory/gem/craft', ctx => {
  const b = body(ctx);
  const qty = Number(b.qty) || 0;
  if (qty <= 0) state.fail(400, 'ID_ERROR_INVALID_QUANTITY');
  const gem = gd.table('gems').find(g => g.id === b.gem_id);
  if (!gem) state.fail(404, 'ID_ERROR_ITEM_NOT_FOUND');
  if ((Number(gem.req_level) || 0) > ctx.user.stat.level) state.fail(400, 'ID_ERROR_LEVEL_TOO_LOW');
  const reqs = state.rewardList(gem.req_items);
  for (const r of reqs) if (ownedQty(ctx.user, r.k) < r.v * qty) state.fail(400, 'ID_ERROR_NOT_ENOUGH_ITEMS');
  state.spend(ctx.user, T.SoftCurrency, (Number(gem.upcost) || 0) * qty);
  for (const r of reqs) take(ctx.user, r.k, r.v * qty);
  state.addItem(ctx.user.inventory.gems, gem.id, qty);
  ctx.include.stat = true;
  ctx.include.inventory = true;
  return ctx.user.inventory;
});

route('POST', '/inventory/potion/use', ctx => {
  const b = body(ctx);
  const u = ctx.user;
  const type = take(u, b.potion_id, 1);
  const row = gd.item(b.potion_id) || {};
  const amount = Number(row.amt) || Number(row.qty) || 1;
  if (type === T.XPPotion) state.addXp(u, amount);
  else if (type === T.PvEEnergyPotion) u.stat.pve_energy_extra += amount;
  else if (type === T.PvPEnergyPotion) u.stat.energy_pvp_recover = 0;
  ctx.include.stat = true;
  ctx.include.inventory = true;
  return { inventory: u.inventory };
});

// ---------------------------------------------------------------- settings and FTE

route('GET', '/settings', ctx => ctx.user.settings);

route('POST', '/settings/options', ctx => {
  const o = body(ctx).options || {};
  const cur = ctx.user.settings.options;
  ['music', 'sfx', 'ambience'].forEach(k => { if (typeof o[k] === 'number') cur[k] = Math.max(0, Math.min(1, o[k])); });
  return ctx.user.settings;
});

route('GET', '/settings/rate-my-app', ctx => { ctx.user.settings.rate = true; return ctx.user.settings; });

route('POST', '/fte/checkpoint', ctx => {
  const id = body(ctx).fte_id;
  if (!id) state.fail(400, 'ID_ERROR_INVALID_FTE');
  if (ctx.user.settings.fte.indexOf(id) < 0) ctx.user.settings.fte.push(id);
  return ctx.user.settings;
});

route('POST', '/fte/batchUpdateFte', ctx => {
  const list = body(ctx).fte_list;
  if (Array.isArray(list)) for (const id of list) if (typeof id === 'string' && ctx.user.settings.fte.indexOf(id) < 0) ctx.user.settings.fte.push(id);
  return ctx.user.settings;
});

// The FTE card choice is granted once; the client adds the same amount on its side.
route('POST', '/fte/choose-card', ctx => {
  const id = body(ctx).card_id;
  if (!gd.card(id)) state.fail(404, 'ID_ERROR_CARD_NOT_FOUND');
  if (ctx.user.counters.fte_choose_card) state.fail(409, 'ID_ERROR_ALREADY_CHOSEN');
  state.countEvent(ctx.user, 'fte_choose_card');
  state.addCard(ctx.user, id, gd.constant('fte_choose_card_amount', 0));
  return null;
});

// ---------------------------------------------------------------- cards and decks

route('GET', '/user/cards', ctx => { ctx.include.cards = true; return ctx.user.cards; });
route('GET', '/user/decks', ctx => { ctx.include.deck = true; return ctx.user.deck; });

route('POST', '/user/update-decks', ctx => {
  const b = body(ctx);
  const u = ctx.user;
  const owned = new Set(u.cards.cards.map(c => c.id));
  const decks = Array.isArray(b.decks) ? b.decks : [];
  for (const d of decks) {
    for (const list of [d.cards, d.towers, d.specials]) {
      if (list != null && !Array.isArray(list)) state.fail(400, 'ID_ERROR_INVALID_DECK');
      for (const id of list || []) if (id && !owned.has(id)) state.fail(400, 'ID_ERROR_INVALID_DECK');
    }
    if ((d.cards || []).length > 8) state.fail(400, 'ID_ERROR_INVALID_DECK');
  }
  for (const d of decks) {
    const id = Number(d.id) || 0;
    const entry = { id: id, name: d.name || null, specials: d.specials || [], towers: d.towers || [], cards: d.cards || [] };
    const i = u.deck.decks.findIndex(x => x.id === id);
    if (i >= 0) u.deck.decks[i] = entry; else u.deck.decks.push(entry);
  }
  if (b.selected_deck !== undefined && u.deck.decks.some(d => d.id === Number(b.selected_deck))) u.deck.selected_deck = Number(b.selected_deck);
  return null;
});

route('POST', '/user/update-selected-deck', ctx => {
  const n = Number(body(ctx).selected_deck);
  if (!ctx.user.deck.decks.some(d => d.id === n)) state.fail(400, 'ID_ERROR_INVALID_DECK');
  ctx.user.deck.selected_deck = n;
  ctx.include.deck = true;
  return null;
});

const RARITY = ['com', 'rar', 'epi', 'leg'];
function levelRow(tableName, level) { return gd.table(tableName).find(r => Number(r.level) === level); }

// Level L -> L+1 takes the duplicates and soft currency of the level L+1 rows for the card's
// rarity (-1 = no further level).
route('POST', '/user/cards/level-up', ctx => {
  const u = ctx.user;
  const id = body(ctx).id;
  const c = u.cards.cards.find(x => x.id === id);
  const model = gd.card(id);
  if (!c || !model) state.fail(404, 'ID_ERROR_CARD_NOT_FOUND');
  const col = 'req_' + (RARITY[Number(model.rarity) || 0] || 'com');
  const next = c.level + 1;
  const reqRow = levelRow('cardupgraderequirements', next);
  const dupes = reqRow ? Number(reqRow[col]) : -1;
  if (!reqRow || dupes < 0) state.fail(400, 'ID_ERROR_CARD_MAX_LEVEL');
  if (c.acc < dupes) state.fail(400, 'ID_ERROR_NOT_ENOUGH_CARDS');
  const costRow = levelRow('cardupgradecost', next);
  state.spend(u, T.SoftCurrency, costRow ? Number(costRow[col]) || 0 : 0);
  c.acc -= dupes;
  c.level = next;
  const xpRow = levelRow('cardupgradexp', next);
  if (xpRow) state.addXp(u, Number(xpRow['xp_' + col.slice(4)]) || 0);
  state.countEvent(u, 'card_upgrade');
  checkAchievements(u);
  ctx.include.stat = true;
  return c;
});

// ---------------------------------------------------------------- achievements and quests

const EVENT_HINTS = [['win', 'pvp_win'], ['star', 'pvp_stars'], ['match', 'pvp_match'], ['battle', 'pvp_match'], ['play', 'pvp_match'],
  ['upgrade', 'card_upgrade'], ['level', 'card_upgrade'], ['chest', 'chest_open'], ['donat', 'donation'], ['buy', 'product_buy'], ['gift', 'gift_claim']];

// An achievement's goal comes from its conditions: the event named there (or guessed from the
// key) and the count (count/qty/amount/value/total, else the first number).
function goal(row) {
  let cond = row.conditions;
  if (typeof cond === 'string') { try { cond = JSON.parse(cond); } catch (e) { cond = {}; } }
  cond = cond && typeof cond === 'object' ? cond : {};
  let total = null;
  let event = cond.event || cond.type || cond.action || null;
  for (const k of ['count', 'qty', 'amount', 'value', 'total']) if (total === null && Number.isFinite(Number(cond[k]))) total = Number(cond[k]);
  for (const [k, v] of Object.entries(cond)) {
    if (total === null && Number.isFinite(Number(v)) && typeof v !== 'boolean') { total = Number(v); if (!event) event = k; }
  }
  if (!event) event = Object.keys(cond)[0] || row.id;
  event = String(event);
  let key = event;
  for (const [hint, name] of EVENT_HINTS) if (key.toLowerCase().indexOf(hint) >= 0) { key = name; break; }
  return { key: key, event: event, total: Math.max(1, total === null ? 1 : total) };
}

function isGuildRow(row) { return /guild/i.test(String(row.cat || row.category || '')); }
function isDaily(row) { return String(row.reset_freq || '') === 'DAILY'; }
function isWeekly(row) { return String(row.reset_freq || '') === 'WEEKLY'; }

function counterFor(user, row, g) {
  const src = isDaily(row) ? (user.daily && user.daily.day === new Date().toISOString().slice(0, 10) ? user.daily.counters : {}) : user.counters;
  return (src[g.event] || 0) + (g.event !== g.key ? (src[g.key] || 0) : 0);
}

function achievementOf(user, row, guild) {
  const g = goal(row);
  let progress;
  if (guild) {
    progress = 0;
    for (const m of guild.members) { const mu = state.users.get(m.userId); if (mu) progress += counterFor(mu, row, g); }
  } else progress = counterFor(user, row, g);
  const claimKey = (guild ? 'g:' + guild._id + ':' : '') + row.id + (isDaily(row) ? ':' + new Date().toISOString().slice(0, 10) : '');
  const claimed = !!user.achievements[claimKey];
  const prereqOk = !row.prereq || !!Object.keys(user.achievements).find(k => k === row.prereq || k.indexOf(row.prereq + ':') === 0 || k.endsWith(':' + row.prereq));
  return { id: row.id, completed: prereqOk && progress >= g.total, progress: Math.min(progress, g.total), total: g.total, claimed: claimed, _claimKey: claimKey };
}

function clean(a) { return { id: a.id, completed: a.completed, progress: a.progress, total: a.total, claimed: a.claimed }; }

function achievementsResponse(user, guild) {
  const rows = gd.table('achievements').filter(r => !!guild === isGuildRow(r));
  const list = rows.map(r => achievementOf(user, r, guild));
  const quests = [];
  const daily = rows.map((r, i) => isDaily(r) ? clean(list[i]) : null).filter(Boolean);
  const weekly = rows.map((r, i) => isWeekly(r) ? clean(list[i]) : null).filter(Boolean);
  if (daily.length) quests.push({ type: 0, e_at: endOfDay(), items: daily });
  if (weekly.length) quests.push({ type: 1, e_at: endOfWeek(), items: weekly });
  return { achievements: list.map(clean), quests: quests };
}

// Called after anything that counts toward achievements: newly completed ones are pushed once.
function checkAchievements(user) {
  user.notified = user.notified || {};
  const done = [];
  for (const row of gd.table('achievements').filter(r => !isGuildRow(r))) {
    const a = achievementOf(user, row, null);
    if (a.completed && !a.claimed && !user.notified[a._claimKey]) { user.notified[a._claimKey] = true; done.push({ id: a.id }); }
  }
  if (done.length) state.push(user, 'achievementReceived', { items: done });
  const resp = achievementsResponse(user, null);
  if (resp.quests.length) state.push(user, 'achievementUpdate', resp);
}

route('GET', '/achievements', ctx => achievementsResponse(ctx.user, null));

route('GET', '/achievements/guild', ctx => {
  const guild = require('./guild').guildOf(ctx.user);
  if (!guild) state.fail(404, 'ID_ERROR_GUILD_NOT_FOUND');
  return achievementsResponse(ctx.user, guild);
});

function claim(ctx, guild) {
  const id = body(ctx).a_id;
  const row = gd.table('achievements').find(r => r.id === id && !!guild === isGuildRow(r));
  if (!row) state.fail(404, 'ID_ERROR_ACHIEVEMENT_NOT_FOUND');
  const a = achievementOf(ctx.user, row, guild);
  if (!a.completed) state.fail(400, 'ID_ERROR_ACHIEVEMENT_NOT_COMPLETED');
  if (a.claimed) state.fail(409, 'ID_ERROR_ACHIEVEMENT_ALREADY_CLAIMED');
  ctx.user.achievements[a._claimKey] = true;
  let drops = state.dropsFromRewards(row.rewards);
  if (row.product_reward) { const p = productById(row.product_reward); if (p) drops = drops.concat(chooseDrops(p)); }
  state.applyDrops(ctx.user, drops);
  // The client applies card and item drops itself; only the currencies come back in stat.
  ctx.include.stat = true;
  return { drops: drops, tokens: null, next_claim: 0, receipt_id: '' };
}

route('POST', '/achievements/claim', ctx => claim(ctx, null));
route('POST', '/achievements/guild-claim', ctx => {
  const guild = require('./guild').guildOf(ctx.user);
  if (!guild) state.fail(404, 'ID_ERROR_GUILD_NOT_FOUND');
  return claim(ctx, guild);
});

// ---------------------------------------------------------------- gifts and news

route('GET', '/gifts', ctx => ({ gifts: ctx.user.gifts, news: gd.table('news') }));

route('POST', '/gifts/claim', ctx => {
  const uid = body(ctx).gift_uid;
  const u = ctx.user;
  const gifts = uid ? u.gifts.filter(g => g._uid === uid) : u.gifts.slice();
  if (!gifts.length) state.fail(404, 'ID_ERROR_GIFT_NOT_FOUND');
  for (const g of gifts) {
    state.applyDrops(u, (g.orig_items || []).map(i => gd.drop(i.k, i.v)));
    u.gifts.splice(u.gifts.indexOf(g), 1);
    state.countEvent(u, 'gift_claim');
  }
  checkAchievements(u);
  ctx.include.stat = true;
  return { gift_uid: gifts.map(g => g._uid) };
});

// ---------------------------------------------------------------- products and store

function productById(id) { return gd.products().find(p => p._id === id || (p.recipe_name && p.recipe_name === id)) || null; }

function tokensOf(user, p) {
  let t = user.productTokens[p._id];
  const max = p.max_tokens || 0;
  if (!t) t = user.productTokens[p._id] = { c: max, e_at: 0, used: 0 };
  if (max && t.c < max && t.e_at && t.e_at <= state.nowSec()) { t.c = max; t.e_at = 0; }
  return { inventory: p.recipe_name ? ownedQty(user, p.recipe_name) : 0, c: t.c, e_at: t.e_at, max: max, used_count: t.used };
}

// The product list as this user sees it (tokens, bought, subscription state filled in).
function productsFor(user) {
  return gd.products().map(p => {
    const sub = user.subscriptions[p._id] || {};
    const view = Object.assign({}, p, {
      tokens: tokensOf(user, p), bought: !!user.bought[p._id],
      sub_exp_at: sub.exp || 0, sub_next_claim: sub.next || 0,
    });
    delete view.max_tokens;
    return view;
  });
}

// Gacha products drop tot_drops of their items, picked at random; others drop all their items.
function chooseDrops(p) {
  const items = (p.items || []).map(d => Object.assign({}, d));
  if (!p.gacha || !p.tot_drops || p.tot_drops >= items.length) return items;
  const out = [];
  const pool = items.slice();
  while (out.length < p.tot_drops && pool.length) out.push(pool.splice(crypto.randomInt(pool.length), 1)[0]);
  return out;
}

function prismShopFor(user) {
  let shop = user.prismShop;
  if (!shop || shop.expires_at <= state.nowSec()) {
    shop = user.prismShop = { _pid: state.rid('ps'), expires_at: endOfDay(), p_count: 0, products: [], price: 0 };
    fillPrismShop(shop);
  }
  shop.price = gd.constant('prism_shop_refresh_price', 10) * (shop.p_count + 1);
  return shop;
}

// The card shop: each offer sells one card (value) for price soft currency, up to max_qty of
// them; buying them all at once costs price_multi.
const PRISM_PRICE = [20, 50, 200, 1000];
const PRISM_QTY = [10, 4, 1, 1];
function fillPrismShop(shop) {
  const pool = gd.releasedCards().filter(c => ['TOWER', 'SPECIAL'].indexOf(gd.cardType(c)) < 0);
  shop.products = [];
  while (shop.products.length < Math.min(6, pool.length)) {
    const c = pool.splice(crypto.randomInt(pool.length), 1)[0];
    const r = Number(c.rarity) || 0;
    const price = PRISM_PRICE[r] || PRISM_PRICE[0];
    const qty = PRISM_QTY[r] || 1;
    shop.products.push({ type: T.Card, key: c.id, value: 1, bonus: 0, _uid: shop.products.length + 1, price: price, bought: false, max_qty: qty, price_multi: price * qty, multi: false });
  }
}

route('GET', '/products', ctx => ({ products: productsFor(ctx.user) }));
route('GET', '/store', ctx => ({ products: productsFor(ctx.user), prism_shop: prismShopFor(ctx.user) }));

route('POST', '/products/buy', ctx => {
  const b = body(ctx);
  const u = ctx.user;
  const p = gd.products().find(x => x._id === b.productId);
  if (!p) state.fail(404, 'ID_ERROR_INVALID_PRODUCT');
  if (p.one_time_only && u.bought[p._id]) state.fail(409, 'ID_ERROR_ALREADY_BOUGHT');
  let receiptId = '';
  let tokens = null;
  const pvpChest = p.category === 'PVP_CHEST';
  if (pvpChest && !(p.recipe_name && ownedQty(u, p.recipe_name) > 0)) state.fail(400, 'ID_ERROR_CHEST_NOT_OWNED');
  if (b.free_token) {
    const t = tokensOf(u, p);
    // A held PvP chest opens free once its unlock timer has run out.
    if (pvpChest) {
      const tok = u.inventory.tokens.find(x => x.id === chestTokenId() && x.ref_id === p._id);
      if (!tok || tok.e_at > state.nowSec()) state.fail(400, 'ID_ERROR_CHEST_NOT_READY');
      u.inventory.tokens.splice(u.inventory.tokens.indexOf(tok), 1);
      take(u, p.recipe_name, 1);
    } else if (t.inventory > 0) take(u, p.recipe_name, 1);
    else if (t.c > 0) {
      const st = u.productTokens[p._id];
      st.c -= 1;
      st.used += 1;
      if (!st.e_at) st.e_at = state.nowSec() + Math.round((p.token_refresh || 24) * 3600);
    } else state.fail(400, 'ID_ERROR_NO_FREE_TOKENS');
    tokens = tokensOf(u, p);
  } else if (p.currencyType === T.InAppPurchase) {
    // Purchases with real money need a store receipt, and each receipt counts once.
    const receipt = typeof b.receipt === 'string' ? b.receipt.trim() : '';
    if (!receipt) state.fail(403, 'ID_ERROR_INVALID_RECEIPT');
    const rh = crypto.createHash('sha1').update(receipt).digest('hex');
    if (u.receipts.indexOf(rh) >= 0) state.fail(409, 'ID_ERROR_RECEIPT_ALREADY_USED');
    u.receipts.push(rh);
    receiptId = 'ord_' + rh.slice(0, 16);
    u.stat.last_iap = state.nowSec();
  } else {
    state.spend(u, p.currencyType, p.price);
    // Paying for a held PvP chest opens it.
    if (pvpChest) take(u, p.recipe_name, 1);
  }
  const drops = chooseDrops(p);
  state.applyDrops(u, drops);
  if (p.one_time_only) u.bought[p._id] = true;
  let next = 0;
  if (p.category === 'SUBSCRIPTION' || p.club) {
    const sub = u.subscriptions[p._id] = u.subscriptions[p._id] || { exp: 0, next: 0 };
    sub.exp = Math.max(sub.exp, state.nowSec()) + (p.club_card_days || 30) * 86400;
    sub.next = state.nowSec();
    next = sub.next;
  }
  state.countEvent(u, /CHEST/.test(p.category) ? 'chest_open' : 'product_buy');
  checkAchievements(u);
  ctx.include.stat = true;
  return { drops: drops, tokens: tokens, next_claim: next, receipt_id: receiptId };
});

function chestTokenId() { return gd.constant('PVP_CHEST_TIMER_TOKEN_ID', 'pvp_chest_timer'); }
function chestSeconds(p) { return Math.round((p.token_refresh || 3) * 3600); }

route('POST', '/products/timer/start', ctx => {
  const b = body(ctx);
  const u = ctx.user;
  const p = gd.products().find(x => x._id === b.product_id);
  if (!p) state.fail(404, 'ID_ERROR_INVALID_PRODUCT');
  const recipe = b.recipe_id || p.recipe_name;
  if (!recipe || ownedQty(u, recipe) <= 0) state.fail(400, 'ID_ERROR_CHEST_NOT_OWNED');
  const tid = chestTokenId();
  const cur = u.inventory.tokens.find(t => t.id === tid);
  // One chest timer at a time, while the chest it runs for is still held.
  const running = cur && cur.e_at > state.nowSec() ? productById(cur.ref_id) : null;
  if (running && running.recipe_name && ownedQty(u, running.recipe_name) > 0) state.fail(409, 'ID_ERROR_TIMER_IN_PROGRESS');
  const used = cur ? cur.used_count + 1 : 1;
  u.inventory.tokens = u.inventory.tokens.filter(t => t.id !== tid);
  u.inventory.tokens.push({ id: tid, e_at: state.nowSec() + chestSeconds(p), ref_id: p._id, used_count: used });
  ctx.include.inventory = true;
  return null;
});

// Opening a timed chest: free once its timer has run out, otherwise its premium price scaled by
// the share of the unlock time left, rounded up (as the client shows it).
route('POST', '/products/chest/timer/buy', ctx => {
  const u = ctx.user;
  const p = gd.products().find(x => x._id === body(ctx).productId);
  if (!p) state.fail(404, 'ID_ERROR_INVALID_PRODUCT');
  if (!p.recipe_name || ownedQty(u, p.recipe_name) <= 0) state.fail(400, 'ID_ERROR_CHEST_NOT_OWNED');
  const tid = chestTokenId();
  const tok = u.inventory.tokens.find(t => t.id === tid && t.ref_id === p._id);
  const left = tok ? Math.max(0, tok.e_at - state.nowSec()) : chestSeconds(p);
  state.spend(u, T.HardCurrency, Math.min(p.price, Math.ceil(p.price * left / chestSeconds(p))));
  take(u, p.recipe_name, 1);
  if (tok) u.inventory.tokens.splice(u.inventory.tokens.indexOf(tok), 1);
  const drops = chooseDrops(p);
  state.applyDrops(u, drops);
  state.countEvent(u, 'chest_open');
  checkAchievements(u);
  ctx.include.stat = true;
  ctx.include.inventory = true;
  return { drops: drops, tokens: null, next_claim: 0, receipt_id: '' };
});

route('POST', '/products/star-chest/claim', ctx => {
  const u = ctx.user;
  const required = gd.constant('pvp_star_chest_required_count', 10);
  if (u.stars < required) state.fail(400, 'ID_ERROR_STAR_CHEST_NOT_READY');
  const p = productById(gd.constant('pvp_star_chest_recipe', ''));
  const drops = p ? chooseDrops(p) : [];
  state.applyDrops(u, drops);
  u.stars = 0;
  const tid = gd.constant('PVP_STAR_TIMER_TOKEN_ID', 'pvp_star_timer');
  u.inventory.tokens = u.inventory.tokens.filter(t => t.id !== tid);
  u.inventory.tokens.push({ id: tid, e_at: endOfDay(), ref_id: p ? p._id : null, used_count: 0 });
  state.countEvent(u, 'chest_open');
  ctx.include.stat = true;
  return { drops: drops, tokens: null, next_claim: 0, receipt_id: '' };
});

route('POST', '/products/subscription/claim', ctx => {
  const u = ctx.user;
  const id = body(ctx).product_id;
  const p = gd.products().find(x => x._id === id);
  if (!p) state.fail(404, 'ID_ERROR_INVALID_PRODUCT');
  const sub = u.subscriptions[id];
  if (!sub || sub.exp <= state.nowSec()) state.fail(403, 'ID_ERROR_SUBSCRIPTION_INACTIVE');
  if (sub.next > state.nowSec()) state.fail(409, 'ID_ERROR_ALREADY_CLAIMED');
  const drops = chooseDrops(p);
  state.applyDrops(u, drops);
  sub.next = endOfDay();
  ctx.include.stat = true;
  return { drops: drops, tokens: null, next_claim: sub.next, receipt_id: '' };
});

route('GET', '/products/prism/get', ctx => prismShopFor(ctx.user));

route('GET', '/products/prism/refresh', ctx => {
  const shop = prismShopFor(ctx.user);
  state.spend(ctx.user, T.PrismCurrency, shop.price);
  shop.p_count += 1;
  fillPrismShop(shop);
  ctx.include.stat = true;
  return prismShopFor(ctx.user);
});

route('POST', '/products/prism/item/buy', ctx => {
  const b = body(ctx);
  const shop = prismShopFor(ctx.user);
  const it = shop.products.find(x => x._uid === Number(b._uid));
  if (!it) state.fail(404, 'ID_ERROR_INVALID_PRODUCT');
  if (it.bought || it.max_qty <= 0) state.fail(409, 'ID_ERROR_ALREADY_BOUGHT');
  const count = b.multi ? it.max_qty : 1;
  state.spend(ctx.user, T.SoftCurrency, b.multi ? it.price_multi : it.price);
  state.applyDrops(ctx.user, [{ type: it.type, key: it.key, value: it.value * count }]);
  it.max_qty -= count;
  it.price_multi = it.price * it.max_qty;
  it.bought = it.max_qty <= 0;
  ctx.include.stat = true;
  return shop;
});

// Video ads are never filled.
route('POST', '/products/video-ad/ready', ctx => state.fail(404, 'ID_ERROR_VIDEO_AD_NOT_READY'));

// Essence (soft currency) bought with premium currency at the soft conversion rate.
route('POST', '/products/essence', ctx => {
  const qty = Number(body(ctx).qty) || 0;
  if (qty <= 0) state.fail(400, 'ID_ERROR_INVALID_QUANTITY');
  const rate = gd.constant('currency_conversion_soft', 100) || 100;
  state.spend(ctx.user, T.HardCurrency, Math.ceil(qty / rate));
  ctx.user.stat.soft += qty;
  ctx.include.stat = true;
  return null;
});

module.exports = { productsFor, productById, chooseDrops, checkAchievements, achievementsResponse, ownedQty };
