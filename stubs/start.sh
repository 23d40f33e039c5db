#!/usr/bin/env bash
# Stands in for installing and opening the app on a phone: builds, starts the server's stand-in
# (stubs/Api) on 127.0.0.1:5080 (API_PORT changes it) in the background, runs the phone's stand-in
# (stubs/Device) against it reading commands from standard input, and stops the server when the
# phone quits. The server's output goes to $TMPDIR/velrator-api.log. Both inherit the environment:
# the server's API_TOKEN_SECONDS, the phone's DEVICE_* settings.
set -euo pipefail
cd "$(dirname "$0")/.."
port="${API_PORT:-5080}"
log="${TMPDIR:-/tmp}/velrator-api.log"

if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
  echo "start.sh: 127.0.0.1:$port is already taken; stop that server or set API_PORT" >&2
  exit 1
fi
dotnet build stubs/Api/VelraTor.Api.csproj -nologo -v q >&2
dotnet build stubs/Device/VelraTor.Device.csproj -nologo -v q >&2

set -m # the server gets its own process group, so stopping it stops what `dotnet run` started
dotnet run --project stubs/Api --no-build -- --urls "http://127.0.0.1:$port" >"$log" 2>&1 &
api=$!
set +m
trap 'kill -TERM -- "-$api" 2>/dev/null || true; wait "$api" 2>/dev/null || true' EXIT

for _ in $(seq 150); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  kill -0 "$api" 2>/dev/null || { cat "$log" >&2; exit 1; }
  sleep 0.2
done

API_URL="http://127.0.0.1:$port/api/" dotnet run --project stubs/Device --no-build
