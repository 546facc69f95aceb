#!/usr/bin/env bash
# Installs, on Debian as root, what the build and tests need beyond the .NET 10 SDK.
set -euo pipefail
command -v dotnet >/dev/null || { echo "the .NET 10 SDK is needed (dotnet on PATH)"; exit 1; }
# MonoGame DesktopGL runs the tests under Xvfb with Mesa's software GL. Its NuGet natives (SDL2, OpenAL) are x64 only:
# elsewhere it takes Debian's SDL2 and needs the unversioned libopenal.so (from libopenal-dev).
pkgs="xvfb xauth libgl1-mesa-dri libegl1"
if [ "$(uname -m)" != "x86_64" ]; then pkgs="$pkgs libsdl2-2.0-0 libopenal-dev"; fi
missing=""
for p in $pkgs; do
	dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "install ok installed" || missing="$missing $p"
done
if [ -n "$missing" ]; then
	export DEBIAN_FRONTEND=noninteractive
	apt-get update
	apt-get install -y --no-install-recommends $missing
fi
