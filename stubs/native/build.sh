#!/usr/bin/env bash
# Builds the native stand-in and installs it under every name the agent loads:
#   libMelmeto.Csua.Mac.Native.so and libSystem.so beside the app (first argument: its folder),
#   and the frameworks at their macOS paths (needs root).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out=${1:?usage: build.sh APP_OUTPUT_DIR...}
mkdir -p "$here/bin"
gcc -shared -fPIC -O2 -Wall -o "$here/bin/libcsuanative.so" "$here/native.c"
for dir in "$@"; do
  mkdir -p "$dir"
  cp "$here/bin/libcsuanative.so" "$dir/libMelmeto.Csua.Mac.Native.so"
  cp "$here/bin/libcsuanative.so" "$dir/libSystem.so"
done
for framework in CoreFoundation Foundation Security; do
  mkdir -p "/System/Library/Frameworks/$framework.framework"
  cp "$here/bin/libcsuanative.so" "/System/Library/Frameworks/$framework.framework/$framework"
done
