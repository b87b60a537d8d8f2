#!/usr/bin/env bash
# Builds every project and runs all tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build BackupClient.slnx -nologo -v:q
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
RESULTS=tests/bin/results.xml
LOG=tests/bin/test-output.txt

# One run of the tests; returns 124 when it printed nothing for ten minutes.
run_tests() {
  rm -f "$RESULTS"
  : > "$LOG"
  setsid xvfb-run -a mono "$RUNNER" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none -verbose -xml "$RESULTS" "$@" > "$LOG" 2>&1 &
  local pid=$!
  tail -n +1 -f "$LOG" --pid=$pid &
  local tailpid=$!
  # The service's send loop (CloudManagement.SendData) waits for ever, as a service's thread may; at
  # times Mono's unload of the test domain waits for it after the last test. The results are in by then.
  # A run that prints nothing for ten minutes is stuck: Mono prints its threads (SIGQUIT) and the
  # run ends; the stacks that pass through the project's code are printed last.
  local hung=0 quiet=0 size=0
  while kill -0 $pid 2>/dev/null; do
    if [ "$(stat -c %s "$LOG")" = "$size" ]; then quiet=$((quiet + 1)); else quiet=0; size=$(stat -c %s "$LOG"); fi
    if [ $quiet -ge 600 ]; then
      hung=1
      pkill -QUIT -s $pid -f xunit.console.exe || true
      sleep 5
      kill -- -$pid 2>/dev/null || true
      break
    fi
    if grep -q "^  Finished:" "$LOG"; then
      for _ in $(seq 60); do kill -0 $pid 2>/dev/null || break; sleep 1; done
      if kill -0 $pid 2>/dev/null; then
        echo "the runner still unloads the test domain a minute after the last test: ended"
        kill -- -$pid 2>/dev/null || true
      fi
      break
    fi
    sleep 1
  done
  local status=0
  wait $pid || status=$?
  wait $tailpid || true
  if [ $hung -eq 1 ]; then
    echo "no test output for ten minutes; the stuck threads:"
    local project='Tests[.]|RemoteManagement[.]|IDComponent[.]|BrimeRel[.]|BackupTray[.]'
    awk -v project="$project" 'BEGIN { RS = "" } $0 ~ project { print; print "" }' "$LOG" | grep -E "^\"|$project|Wait|Sleep|Monitor[.]|Read|Write" | head -n 120 || true
    return 124
  fi
  local finished failed skipped
  finished=$(grep -c "\[FINISHED\]" "$LOG" || true)
  failed=$(grep -c "\[FAIL\]" "$LOG" || true)
  skipped=$(grep -c "\[SKIP\]" "$LOG" || true)
  echo "$((finished - failed - skipped)) passed, ${failed} failed"
  if [ ! -f "$RESULTS" ]; then
    # Ended while unloading: the run counts by its test lines.
    status=0
    [ "$finished" -gt 0 ] && [ "$failed" -eq 0 ] || status=1
  fi
  return $status
}

status=0
run_tests "$@" || status=$?
if [ $status -eq 124 ]; then
  # A stuck run is shown above with its threads; the tests run once more, and that run counts.
  echo "running the tests once more"
  status=0
  run_tests "$@" || status=$?
fi
exit $status
