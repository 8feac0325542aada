#!/usr/bin/env bash
# Builds Enterprise.sln and runs the xunit tests (net48, under Mono); exits non-zero on any failure.
set -o pipefail
cd "$(dirname "$0")"
log=$(mktemp)
dotnet build Enterprise.sln -nologo -v:q -clp:NoSummary || exit 1
# WinForms code (Application.DoEvents in the CaiNiao print) needs a display: Xvfb when there is none
xvfb=""; [ -z "$DISPLAY" ] && command -v xvfb-run >/dev/null && xvfb="xvfb-run -a"
$xvfb dotnet test Enterprise.sln --no-build -nologo 2>&1 | tee "$log"
rc=$?
# the plain closing line: "N passed, N failed"
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
rm -f "$log"
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$passed" -gt 0 ] && [ "$failed" -eq 0 ]
