#!/usr/bin/env bash
# Starts the tester stand-in (stubs/Tester) on one end of a pseudo-terminal pair and NortaVex on
# the other (Config.ini: PortName=/tmp/nortavex-com). Run from the project's root after a build:
#   bash 002_NortaVex/run.sh
# Without a DISPLAY the program runs under xvfb-run.
set -u
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl || exit 1
export LD_PRELOAD="$PWD/stubs/ptyshim.so" MONO_IOMAP=all
socat pty,raw,echo=0,link=/tmp/nortavex-com pty,raw,echo=0,link=/tmp/nortavex-tester &
socat_pid=$!
while [ ! -e /tmp/nortavex-tester ]; do sleep 0.1; done
mono stubs/Tester/bin/Debug/net48/Tester.exe /tmp/nortavex-tester 1 > /tmp/nortavex-tester.log &
tester_pid=$!
cd 002_NortaVex/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then mono NortaVex.exe; else xvfb-run -a -s "-screen 0 1280x800x24" mono NortaVex.exe; fi
kill $tester_pid $socat_pid
