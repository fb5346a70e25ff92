#!/usr/bin/env bash
# Starts the stand-in game server and the start program together; the server stops when the program ends.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Game.slnx -v q -nologo >/dev/null
export GAME_SERVER_PORT=${GAME_SERVER_PORT:-8086}
export UNITY_SERVER_URL=${UNITY_SERVER_URL:-http://127.0.0.1:$GAME_SERVER_PORT}
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
dotnet player/bin/Debug/net10.0/Player.dll
