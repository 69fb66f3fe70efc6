#!/usr/bin/env bash
# Builds everything and runs all tests, with the stand-ins of stubs/ started.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Selmelio.sln

# The SolriVan API server stand-in, on a loopback port.
export SOLRIVAN_STUB_PORT=${SOLRIVAN_STUB_PORT:-5099}
export SOLRIVAN_API_KEY=${SOLRIVAN_API_KEY:-stub-key}
export SOLRIVAN_SERVER_URL=http://127.0.0.1:$SOLRIVAN_STUB_PORT
dotnet stubs/SolriVanApiServer/bin/Debug/net10.0/SolriVanApiServer.dll >/dev/null &
stub=$!
trap 'kill $stub' EXIT
for _ in $(seq 50); do curl -s "$SOLRIVAN_SERVER_URL/apiv1/" >/dev/null && break; sleep 0.2; done

# robocopy.exe stand-in on PATH.
export PATH="$PWD/stubs:$PATH"
dotnet test Selmelio.sln --no-build
