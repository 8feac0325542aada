#!/usr/bin/env bash
# Builds Enterprise.sln, starts the SQL Server stand-in on a fresh database (db/*.sql) and runs the xunit tests
# (net48, under Mono) against it; stops the stand-in; exits non-zero on any failure.
set -o pipefail
cd "$(dirname "$0")"
log=$(mktemp); data=$(mktemp -d); port=${KINGDEE_TEST_PORT:-14330}
dotnet build Enterprise.sln -nologo -v:q -clp:NoSummary || exit 1
dotnet stubs/SqlServer/bin/Debug/SqlServer.dll --port $port --data "$data" --db AIS20260101 db/*.sql > "$data/sqlserver.log" 2>&1 &
sql=$!
trap 'kill $sql 2>/dev/null; wait $sql 2>/dev/null; rm -rf "$data" "$log"' EXIT
for _ in $(seq 60); do grep -qs listening "$data/sqlserver.log" && break; kill -0 $sql 2>/dev/null || break; sleep 0.5; done
grep -q listening "$data/sqlserver.log" || { cat "$data/sqlserver.log"; echo "the SQL Server stand-in did not start" >&2; exit 1; }
export KINGDEE_TEST_DB="Persist Security Info=True;User ID=sa;Password=Kingdee2026;Data Source=127.0.0.1,$port;Initial Catalog=AIS20260101"
# WinForms code (Application.DoEvents in the CaiNiao print) needs a display: Xvfb when there is none
xvfb=""; [ -z "$DISPLAY" ] && command -v xvfb-run >/dev/null && xvfb="xvfb-run -a"
$xvfb dotnet test Enterprise.sln --no-build -nologo 2>&1 | tee "$log"
rc=$?
# the plain closing line: "N passed, N failed"
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$passed" -gt 0 ] && [ "$failed" -eq 0 ]
