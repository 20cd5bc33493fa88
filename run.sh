#!/usr/bin/env bash
# bash run.sh build | test
#   build: builds the module and the host stand-in into out/bin.
#   test:  build (the tests come later).
set -euo pipefail
cd "$(dirname "$0")"
OUT="$PWD/out"

build() {
    dotnet build src/ud_MenuHTML.csproj -c Release -o "$OUT/bin" -nologo -v quiet
}

case "${1:-build}" in
    build|test) build ;;
    *) echo "usage: bash run.sh build|test" >&2; exit 2 ;;
esac
