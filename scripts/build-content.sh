#!/usr/bin/env bash
# Rebuilds the committed .xnb (SpriteFont, Models) of 002_VELLETORNORRIRA/Content/Content with MonoGame's
# content pipeline (dotnet-mgcb 3.8.3), and the level grid maps (gzip of GridLevel0N.txt, CRLF lines).
# Debian, as root. Not part of the game build: run it after editing a source.
set -euo pipefail
cd "$(dirname "$0")/../002_VELLETORNORRIRA/Content/Content"
for f in Levels/Level*/GridLevel0*.txt; do gzip -9 -n -c "$f" > "${f%.txt}.map"; done
TOOL="${MGCB_DIR:-/tmp/mgcb-3.8.3}"
pkgs="fontconfig fonts-dejavu-core libfreetype6 libassimp5 libfreeimage3"
dpkg -s $pkgs >/dev/null 2>&1 || { apt-get update && apt-get install -y --no-install-recommends $pkgs; }
[ -x "$TOOL/mgcb" ] || dotnet tool install dotnet-mgcb --version 3.8.3 --tool-path "$TOOL"
# The shipped native libraries need a newer glibc than Debian's (or are missing off x64): use Debian's.
rid="linux-$( [ "$(uname -m)" = x86_64 ] && echo x64 || echo arm64 )"
lib="/usr/lib/$(uname -m)-linux-gnu"
native="$(dirname "$(find "$TOOL/.store" -name MonoGame.Framework.Content.Pipeline.dll | head -1)")/runtimes/$rid/native"
mkdir -p "$native"
ln -sf "$lib/libassimp.so.5" "$native/libassimp.so"
ln -sf "$lib/libfreeimage.so.3" "$native/libfreeimage.so"
ln -sf "$lib/libfreetype.so.6" "$native/libfreetype.so"
"$TOOL/mgcb" /@:Content.mgcb /outputDir:. /intermediateDir:/tmp/mgcb-obj /workingDir:. /rebuild
