#!/usr/bin/env bash
# Builds the solution and the native stand-in (installed beside the app and the tests, and at the
# macOS framework paths, which needs root), then runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Melmeto.Csua.Mac.sln -c Debug --nologo -v q
bash stubs/native/build.sh Melmeto.Csua.Mac.UI/bin/Debug/net10.0 tests/Melmeto.Csua.Mac.Tests/bin/Debug/net10.0
dotnet test Melmeto.Csua.Mac.sln -c Debug --no-build --nologo
