#!/usr/bin/env bash
# Builds ChildCare and runs all its tests under Mono: starts the SQL Server stand-in
# (stubs/SqlServer) if it is not running, and gives the window tests an Xvfb display.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build ChildCare.sln -nologo -v q
bash stubs/SqlServer/start.sh
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/ChildCare.Tests/bin/Debug/net48
status=0
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" ChildCare.Tests.dll -noappdomain | tee xunit.log || status=$?
summary=$(grep -E 'Total: [0-9]+' xunit.log | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
exit "$status"
