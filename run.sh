#!/usr/bin/env bash
# Builds the program, the tester stand-in and the modem-line shim (stubs/), then
#   ./run.sh test                 runs the tests under Xvfb
#   ./run.sh start [IDN] [SCAN]   starts the tester stand-in on /dev/ttyUSB0, then the program;
#                                 IDN is the stand-in's *IDN? answer, SCAN its GSB:SCAN? answer
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
shim="$PWD/stubs/modemshim.so"
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
gcc -shared -fPIC -O2 -o "$shim" stubs/modemshim.c -ldl
dotnet build stubs -c Release -v q -nologo
case "$1" in
test)
  dotnet build tests -c Release -v q -nologo
  xvfb-run -a -s "-screen 0 1280x1024x24" env LD_PRELOAD="$shim" mono "$runner" tests/bin/Release/net48/STW_SequenceProg.Tests.dll ;;
start)
  dotnet build src -c Release -v q -nologo
  idn="${2:-STW-9804,SN0001,V1.00}" scan="${3:-1,2,0,0}"
  socat PTY,link=/dev/ttyUSB0,raw,echo=0 EXEC:"mono stubs/bin/Release/net48/TesterStandIn.exe ${idn//,/\\,} ${scan//,/\\,}" &
  trap "kill $!" EXIT
  LD_PRELOAD="$shim" mono src/bin/Release/net48/STW_SequenceProg.exe ;;
*)
  echo "usage: $0 test | start [IDN] [SCAN]" ; exit 2 ;;
esac
