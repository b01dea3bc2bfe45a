#!/usr/bin/env bash
# The start command: builds once, starts the game-server stand-in on a loopback port (a free one, or
# CODEX_SERVER_PORT), points the game's networking at it through the standard http_proxy setting (the
# server routes by path, so the game's own host names stay as written), runs the player with this
# script's standard input and arguments, and stops the server when the player ends. CODEX_SERVER_STATE=FILE
# keeps the server's player in FILE across runs (a battle or tutorial left halfway resumes at the next run).
# CODEX_SERVER_URL=http://127.0.0.1:PORT uses the server another run started (a second device) instead.
set -euo pipefail
cd "$(dirname "$0")"

log=$(mktemp -t codex-server.XXXXXX)
for project in player/Player.csproj stubs/GameServer/GameServer.csproj; do
    if ! dotnet build "$project" -nologo -v quiet >"$log" 2>&1; then cat "$log" >&2; rm -f "$log"; exit 1; fi
done

if [ -n "${CODEX_SERVER_URL:-}" ]; then
    rm -f "$log"
    http_proxy="$CODEX_SERVER_URL" HTTP_PROXY="$CODEX_SERVER_URL" no_proxy= NO_PROXY= \
        exec dotnet player/bin/Debug/net10.0/Player.dll "$@"
fi

dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "${CODEX_SERVER_PORT:-0}" ${CODEX_SERVER_STATE:+--keep "$CODEX_SERVER_STATE"} >"$log" 2>&1 &
server=$!
trap 'kill "$server" 2>/dev/null || true; wait "$server" 2>/dev/null || true; rm -f "$log"' EXIT

port=
for _ in $(seq 300); do
    port=$(sed -n 's|.*listening on http://127\.0\.0\.1:\([0-9]*\).*|\1|p' "$log")
    [ -n "$port" ] && break
    if ! kill -0 "$server" 2>/dev/null; then cat "$log" >&2; exit 1; fi
    sleep 0.1
done
[ -n "$port" ] || { echo "game server did not start" >&2; cat "$log" >&2; exit 1; }

status=0
http_proxy="http://127.0.0.1:$port" HTTP_PROXY="http://127.0.0.1:$port" no_proxy= NO_PROXY= \
    dotnet player/bin/Debug/net10.0/Player.dll "$@" || status=$?
exit "$status"
