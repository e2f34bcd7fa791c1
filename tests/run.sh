#!/usr/bin/env bash
# Builds everything and runs every test under Xvfb; prints "N passed, N failed".
# Run from the project's root: bash tests/run.sh
set -uo pipefail
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl || exit 1
export LD_PRELOAD="$PWD/stubs/ptyshim.so" MONO_IOMAP=all
log=$(mktemp)
xvfb-run -a -s "-screen 0 1280x800x24" dotnet test NortaVex.sln 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
sed -nE 's/^(Passed|Failed)! +- Failed: +([0-9]+), Passed: +([0-9]+), Skipped: +([0-9]+).*/\3 \2 \4/p' "$log" |
  awk '{p+=$1; f+=$2; s+=$3} END {printf "%d passed, %d failed, %d skipped\n", p, f, s}'
rm -f "$log"
exit $rc
