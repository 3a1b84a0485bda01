#!/usr/bin/env bash
# Runs the example against the stand-in chiller: makes a pty pair with socat, starts the stand-in
# on one end with a few registers set, runs the example on the other end, prints the stand-in's
# log, and ends the stand-in and socat.
#   example/run.sh <HRL|HECR|HRS|DongShin> [set-temp [CH1|CH2] <degrees> | run | stop]
set -eu
cd "$(dirname "$0")/.."
dotnet build stubs/ChillerStandIn -nologo -v q >/dev/null
dotnet build example -nologo -v q >/dev/null
dir=$(mktemp -d)
standin_pid=""
socat pty,raw,echo=0,link="$dir/standin" pty,raw,echo=0,link="$dir/device" &
socat_pid=$!
trap 'kill $standin_pid $socat_pid 2>/dev/null; rm -rf "$dir"' EXIT
while [ ! -e "$dir/standin" ] || [ ! -e "$dir/device" ]; do sleep 0.1; done

case "${1:-}" in
  HRL)  registers="30=00D7 31=00B7 3C=0013 3D=0201 40=00C8 41=00B4" ;;
  HECR) registers="40=07DC 41=07C3 42=07D0 43=0002 44=0808 51=0802" ;;
  HRS)  registers="0=00EB 4=0203 5=0011 9=0100 B=00C8" ;;
  *)    registers="" ;;
esac
# shellcheck disable=SC2086
dotnet stubs/ChillerStandIn/bin/Debug/net10.0/ChillerStandIn.dll "$dir/standin" $registers >"$dir/log" &
standin_pid=$!
until grep -q "stand-in chiller on" "$dir/log" 2>/dev/null; do sleep 0.1; done

status=0
dotnet example/bin/Debug/net10.0-windows10.0.19041.0/AuroraChiller.Example.dll "$dir/device" "$@" || status=$?
echo "--- stand-in log ---"
cat "$dir/log"
exit $status
