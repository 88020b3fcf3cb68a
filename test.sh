#!/usr/bin/env bash
# Builds and runs every test. Starts a throwaway PostgreSQL cluster on a loopback port, applies
# the identity schema, hands the tests its connection string and removes the cluster afterwards.
set -euo pipefail
cd "$(dirname "$0")"
pg_bin=/usr/lib/postgresql/15/bin
port=55433
data=$(mktemp -d)
as_pg=()
if [ "$(id -u)" = 0 ]; then chown postgres "$data"; as_pg=(runuser -u postgres --); fi
cleanup() { "${as_pg[@]}" "$pg_bin/pg_ctl" -D "$data" -m immediate stop >/dev/null 2>&1 || true; rm -rf "$data"; }
trap cleanup EXIT

"${as_pg[@]}" "$pg_bin/initdb" -D "$data" -U postgres -A trust >/dev/null
"${as_pg[@]}" "$pg_bin/pg_ctl" -D "$data" -l "$data/server.log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $port -k $data" start >/dev/null
"${as_pg[@]}" "$pg_bin/createdb" -h 127.0.0.1 -p "$port" -U postgres ixlaro
"${as_pg[@]}" "$pg_bin/psql" -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$port" -U postgres -d ixlaro \
    < 002_IxlaRoIdentity/schema.sql

export ConnectionStrings__Identity="Host=127.0.0.1;Port=$port;Username=postgres;Database=ixlaro"
dotnet test IxlaRo.slnx
