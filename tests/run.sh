#!/usr/bin/env bash
# Builds the whole solution and runs every test, with the stand-ins the tests need:
# the modem-line library for the socat serial pair (stubs/serial), local application data in a
# temporary folder, and Windows-style paths mapped by Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/serial/libptymodemlines.so stubs/serial/pty_modem_lines.c -ldl
dotnet build PTZCameraControl.sln
data="$(mktemp -d)"
trap 'rm -rf "$data"' EXIT
XDG_DATA_HOME="$data" MONO_IOMAP=all LD_PRELOAD="$PWD/stubs/serial/libptymodemlines.so" \
    dotnet test PTZCameraControl.sln --no-build "$@"
