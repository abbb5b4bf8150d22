#!/usr/bin/env bash
# Builds the program and runs it: "./run.sh test" runs the tests, "./run.sh start" starts the program.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
case "$1" in
test)
  dotnet build tests -c Release -v q -nologo
  xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Release/net48/STW_SequenceProg.Tests.dll ;;
start)
  dotnet build src -c Release -v q -nologo
  mono src/bin/Release/net48/STW_SequenceProg.exe ;;
*)
  echo "usage: $0 test|start" ; exit 2 ;;
esac
