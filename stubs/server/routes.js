// Game server stand-in: the route table shared by HTTP and socket.io (socket event name = request path).
'use strict';

const table = new Map();

// method: the one the client uses (a route answers on either transport whatever the method);
// opts.auth === false: the route answers without a session token.
function route(method, path, handler, opts) {
  table.set(path, Object.assign({ method: method, auth: true }, opts || {}, { handler: handler }));
}

module.exports = { table, route };
