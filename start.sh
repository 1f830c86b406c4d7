#!/usr/bin/env bash
# Starts the game: the cross-marketing server stand-in in the background, then the example host
# with CROSS_MARKETING_HOST pointing at it. Commands are read from standard input.
set -e
cd "$(dirname "$0")"
port=${PORT:-8090}
dotnet build stubs/CrossMarketingServer -nologo -v q > /dev/null
dotnet stubs/CrossMarketingServer/bin/Debug/net10.0/CrossMarketingServer.dll "http://127.0.0.1:$port/" &
server=$!
trap 'kill $server 2> /dev/null' EXIT
sleep 1
CROSS_MARKETING_HOST=${CROSS_MARKETING_HOST:-http://127.0.0.1:$port} dotnet run --project example
