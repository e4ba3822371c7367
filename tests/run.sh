#!/usr/bin/env bash
# Builds the add-in and its tests, then runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/teldeRa.Tests.csproj -c Release -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
# The interpreter, for the runner and the hosts it starts: Mono's JIT aborts on the failed COM creation of the
# filing dialog's autocomplete object (see README).
export MONO_ENV_OPTIONS=--interpreter
# Mono keeps the registry under the home folder: each run gets a fresh one.
export HOME="$(mktemp -d)"
results=tests/bin/results.xml
rm -f "$results"
# The runner gets a process group of its own, so that ending it ends only this run's processes.
setsid xvfb-run -a -s "-screen 0 1600x1200x24" mono "$runner" tests/bin/Release/net48/teldeRa.Tests.dll -noappdomain -xml "$results" &
pid=$!
# The add-in's mail-window threads outlive the tests, as they would in Outlook until it exits:
# once the results are written, the runner is ended (after 30 minutes in any case).
for _ in $(seq 1 900); do
  grep -qs '</assemblies>' "$results" && break
  kill -0 "$pid" 2>/dev/null || break
  sleep 2
done
sleep 2
kill -- -"$pid" 2>/dev/null || true
wait "$pid" || true
python3 - "$results" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
failed = int(a.get('failed')) + int(a.get('errors', 0))
passed = int(a.get('passed'))
print(f"{passed} passed, {failed} failed, {int(a.get('skipped'))} skipped")
sys.exit(1 if failed or not passed else 0)
PY
