#!/usr/bin/env bash
# Installs what the build and tests need (Debian, as root), builds the three parts and runs all tests.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/install-deps.sh
dotnet build 001_FENREVIA/FENREVIA.csproj
dotnet build 003_EVLETIX/EVLETIX.csproj
dotnet build 002_VELLETORNORRIRA/VELLETORNORRIRA.csproj
log=$(mktemp)
set +e
ALSOFT_DRIVERS=null xvfb-run -a dotnet test tests/Tests.csproj --logger "console;verbosity=normal" 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
set -e
# one plain closing line: "N passed, N failed"
p=$(grep -oE '^\s*Passed:\s+[0-9]+' "$log" | tail -1 | grep -oE '[0-9]+' || echo 0)
f=$(grep -oE '^\s*Failed:\s+[0-9]+' "$log" | tail -1 | grep -oE '[0-9]+' || echo 0)
echo "$p passed, $f failed"
exit $rc
