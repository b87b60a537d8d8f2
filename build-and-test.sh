#!/usr/bin/env bash
# Builds every project and runs all tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build BackupClient.slnx -nologo -v:q
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
RESULTS=tests/bin/results.xml
status=0
xvfb-run -a mono "$RUNNER" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none -xml "$RESULTS" "$@" || status=$?
if [ -f "$RESULTS" ]; then
  passed=$(grep -o 'passed="[0-9]*"' "$RESULTS" | head -1 | tr -dc 0-9)
  failed=$(grep -o 'failed="[0-9]*"' "$RESULTS" | head -1 | tr -dc 0-9)
  echo "${passed:-0} passed, ${failed:-0} failed"
fi
exit $status
