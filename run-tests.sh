#!/usr/bin/env bash
# Builds everything and runs every test: starts a throwaway PostgreSQL on 127.0.0.1, hands the tests its connection
# string in MSMETHOD_TEST_CONNECTION, runs the tests under Mono and Xvfb, and stops the server whatever the result.
set -u
cd "$(dirname "$0")"
dotnet build tests/MSMethodClassLibrary.Tests.csproj && dotnet build examples/ExportMethod/ExportMethod.csproj || exit 1

port=54329
d=$(mktemp -d)
bin=$(ls -d /usr/lib/postgresql/*/bin | tail -1)
as_postgres() { if [ "$(id -u)" = 0 ]; then chown -R postgres "$d"; runuser -u postgres -- "$@"; else "$@"; fi; }
as_postgres "$bin/initdb" -D "$d/data" -A trust -U postgres >/dev/null || exit 1
as_postgres "$bin/pg_ctl" -D "$d/data" -o "-p $port -k $d -c listen_addresses=127.0.0.1" -l "$d/log" -w start >/dev/null || exit 1
trap 'as_postgres "$bin/pg_ctl" -D "$d/data" -w stop >/dev/null; rm -rf "$d"' EXIT

export MSMETHOD_TEST_CONNECTION="Host=127.0.0.1;Port=$port;Username=postgres;Database=postgres"
xvfb-run -a dotnet test tests/MSMethodClassLibrary.Tests.csproj --no-build
