#!/usr/bin/env bash
# Starts the game's server stand-in and the game together; type the game's commands (screen, press,
# type, wait, quit) on the console. GAME_SERVER_PORT (default 5080) is the stand-in's port, GAME_SERVER_DATA
# the file of its accounts; http_proxy points every game host name at it.
set -e
cd "$(dirname "$0")"
port="${GAME_SERVER_PORT:-5080}"
dotnet build Futsal.slnx -nologo -v q -clp:ErrorsOnly >&2
GAME_SERVER_PORT=$port GAME_SERVER_DATA="${GAME_SERVER_DATA:-stubs/GameServer/bin/accounts.json}" dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$port" no_proxy= dotnet example/bin/Debug/net10.0/Example.dll
