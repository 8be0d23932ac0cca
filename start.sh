#!/usr/bin/env bash
# Builds and starts the program with its stand-ins: the SQL Server stand-in (port 14330, data in
# ~/.teltatia/sql.sqlite), the Windows service manager/WMI stand-in (machine folder
# ~/.teltatia/machine) and notepad/explorer/mmc from stubs/bin. Starts Xvfb when no DISPLAY is set.
set -euo pipefail
cd "$(dirname "$0")"
state=${TELTATIA_HOME:-$HOME/.teltatia}
mkdir -p "$state"
export TELTATIA_MACHINE_DIR=${TELTATIA_MACHINE_DIR:-$state/machine}
export TELTATIA_BASE_FOLDER=${TELTATIA_BASE_FOLDER:-$state/data}
export MONO_IOMAP=all PATH="$PWD/stubs/bin:$PATH"
port=${TELTATIA_SQL_PORT:-14330}

dotnet build src -v q -nologo
exe=src/bin/Debug/net48/ASDataCollectionServiceAdmin.exe

if ! (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null; then
  python3 stubs/sqlserver/sqlserver_standin.py --port "$port" --db "$state/sql.sqlite" > "$state/sql.log" 2>&1 &
  for _ in $(seq 50); do grep -q listening "$state/sql.log" && break; sleep 0.2; done
fi

# A fresh build has no database in its config file; point it at the stand-in (empty it to be
# asked through the connection dialog instead).
if [ -z "${TELTATIA_ASK_CONNECTION:-}" ] && grep -q 'name="TeltaTia" connectionString=""' "$exe.config"; then
  sed -i "s|name=\"TeltaTia\" connectionString=\"\"|name=\"TeltaTia\" connectionString=\"Data Source=127.0.0.1,$port;Initial Catalog=TeltaTia;User ID=sa;Password=standin\"|" "$exe.config"
fi

if [ -z "${DISPLAY:-}" ]; then
  rm -f "$state/display"
  Xvfb -displayfd 3 -screen 0 1024x768x24 3> "$state/display" > /dev/null 2>&1 &
  for _ in $(seq 50); do [ -s "$state/display" ] && break; sleep 0.2; done
  export DISPLAY=:$(cat "$state/display")
fi
exec mono "$exe" "$@"
