#!/usr/bin/env bash
# Builds everything and runs all tests, with the stand-ins of stubs/ started.
set -euo pipefail
cd "$(dirname "$0")"

# PostgreSQL: Debian's server, installed and started where missing, with the test role and database.
if ! command -v pg_ctlcluster >/dev/null || [ -z "$(ls /usr/lib/postgresql 2>/dev/null)" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
service postgresql start >/dev/null
for _ in $(seq 30); do su postgres -c "psql -qtAc 'select 1'" >/dev/null 2>&1 && break; sleep 1; done
su postgres -c "psql -qtAc \"select 1 from pg_roles where rolname = 'selmelio'\"" | grep -q 1 \
  || su postgres -c "psql -qc \"create role selmelio login password 'selmelio'\""
su postgres -c "psql -qtAc \"select 1 from pg_database where datname = 'selmelio'\"" | grep -q 1 \
  || su postgres -c "createdb -O selmelio selmelio"
export SELMELIO_DATABASE=${SELMELIO_DATABASE:-"Host=127.0.0.1;Username=selmelio;Password=selmelio;Database=selmelio"}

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
