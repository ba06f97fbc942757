#!/usr/bin/env bash
# Starts the program against the stand-ins: builds, starts the stand-in server on 127.0.0.1 with
# stubs/data, points the program's four server URLs and the simulator stand-in file at them, runs
# the program under Mono and stops the server when the program ends.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${STANDIN_PORT:-5080}

dotnet build -nologo -v q -clp:ErrorsOnly

mono stubs/StandInServer/bin/Debug/net48/StandInServer.exe "$port" stubs/data &
server=$!
trap 'kill "$server"' EXIT

export TURBULENCE_WEATHER_URL="http://127.0.0.1:$port"
export TURBULENCE_UPDATES_URL="http://127.0.0.1:$port/files"
export TURBULENCE_LICENSE_URL="http://127.0.0.1:$port/api"
export TURBULENCE_CRASH_URL="http://127.0.0.1:$port/api/crash"
export SIMCONNECT_STANDIN_FILE="$PWD/stubs/data/aircraft.txt"
mono src/bin/Debug/net48/WinFormsTurbulence_test.exe
