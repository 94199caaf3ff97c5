#!/usr/bin/env bash
# Builds the solution and runs the xunit tests (net48 under Mono); native SQLite is found via LD_LIBRARY_PATH.
set -euo pipefail
cd "$(dirname "$0")/.."
out="$PWD/tests/BelnoZo.Tests/bin/Debug/net48"
dotnet build BelnoZo.sln -nologo -v q
export LD_LIBRARY_PATH="$out${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" MONO_IOMAP=all
dotnet test tests/BelnoZo.Tests/BelnoZo.Tests.csproj --no-build -nologo
