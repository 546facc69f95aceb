#!/usr/bin/env bash
# Installs, on Debian as root, what the build and tests need beyond the .NET 10 SDK.
set -euo pipefail
command -v dotnet >/dev/null || { echo "the .NET 10 SDK is needed (dotnet on PATH)"; exit 1; }
