#!/usr/bin/env bash
# Builds the program and runs every test. It starts Xvfb and the SQL Server stand-in itself, on a
# fresh database, with a fresh machine folder for the Windows service manager/WMI stand-in.
set -euo pipefail
cd "$(dirname "$0")"
work=$(mktemp -d)
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true; rm -rf "$work"' EXIT

port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 stubs/sqlserver/sqlserver_standin.py --port "$port" --db "$work/sql.sqlite" > "$work/sql.log" 2>&1 &
pids+=($!)
for _ in $(seq 50); do grep -q listening "$work/sql.log" && break; sleep 0.2; done

if [ -z "${DISPLAY:-}" ]; then
  Xvfb -displayfd 3 -screen 0 1024x768x24 3> "$work/display" > /dev/null 2>&1 &
  pids+=($!)
  for _ in $(seq 50); do [ -s "$work/display" ] && break; sleep 0.2; done
  export DISPLAY=:$(cat "$work/display")
fi

export TELTATIA_TEST_SQL="Data Source=127.0.0.1,$port;Initial Catalog=TeltaTia;User ID=sa;Password=standin"
export TELTATIA_MACHINE_DIR="$work/machine" TELTATIA_BASE_FOLDER="$work/data" MONO_IOMAP=all
export PATH="$PWD/stubs/bin:$PATH"
dotnet test tests/ASDataCollectionServiceAdmin.Tests "$@"
