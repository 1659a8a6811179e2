#!/bin/bash
# Starts the game: /Application is this checkout's Application/ (the device's read-only content),
# /Documents the device's writable folder (save data, editor stages). Builds if needed, then runs
# the program with standard input passed through as its input script (the build's output is shown
# only when it fails).
set -e
here=$(cd "$(dirname "$0")" && pwd)
ln -sfn "$here/Application" /Application
mkdir -p /Documents
build=$(dotnet build "$here/src/Game.csproj" -nologo -v q 2>&1) || { echo "$build" >&2; exit 1; }
exec dotnet "$here/src/bin/Debug/net10.0/Game.dll" "$@"
