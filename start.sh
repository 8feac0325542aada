#!/usr/bin/env bash
# ./start.sh <program> [args]: builds the program and starts it under Mono (through xvfb-run where there is no display),
# after the SQL Server stand-in (database AIS20260101 in .data/, schema db/*.sql) unless it already listens; stops it after.
cd "$(dirname "$0")"
case "$1" in
  SynchDataSrv) set -- Kingdee.SynchDataSrv.UI "${@:2}" ;;
  UploadOrderStatus) [ $# -gt 1 ] || set -- "$1" "{Provider=SQLOLEDB.1;$(sed -n 's:.*<ConnectionString>\(.*\)</ConnectionString>.*:\1:p' stubs/K3/K3Host.xml)}|administrator|127.0.0.1"
    set -- Kingdee.UploadOrderStatus "${@:2}" ;;
esac
case "$1" in
  Kingdee.SynchDataSrv.UI|Kingdee.UploadOrderStatus) proj=build/$1/$1.csproj ;;
  KisHost) proj=examples/KisHost/KisHost.csproj ;;
  *) echo "usage: ./start.sh SynchDataSrv | UploadOrderStatus | KisHost [args]" >&2; exit 2 ;;
esac
name=$1; shift
exe=$(dirname "$proj")/bin/Debug/$name.exe
if [ ! -f "$proj" ]; then echo "$name is not in the build yet" >&2; exit 1; fi
out=$(dotnet build "$proj" -nologo -v:q 2>&1) || { echo "$out"; exit 1; }
if [ ! -f "$exe" ]; then echo "$name is not in the build yet: it does not build a program" >&2; exit 1; fi
if ! (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null; then
  dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v:q -clp:NoSummary > /dev/null || exit 1
  mkdir -p .data
  dotnet stubs/SqlServer/bin/Debug/SqlServer.dll --port 14330 --data .data --db AIS20260101 db/*.sql > .data/sqlserver.log 2>&1 &
  sql=$!
  trap 'kill $sql 2>/dev/null' EXIT
  for _ in $(seq 60); do grep -q listening .data/sqlserver.log && break; sleep 0.5; done
  grep -q listening .data/sqlserver.log || { cat .data/sqlserver.log; echo "the SQL Server stand-in did not start" >&2; exit 1; }
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/18080) 2>/dev/null; then
  dotnet build stubs/Order100Gateway/Order100Gateway.csproj -nologo -v:q -clp:NoSummary > /dev/null || exit 1
  mkdir -p .data; [ -f .data/gateway.json ] || cp stubs/Order100Gateway/sample.json .data/gateway.json
  dotnet stubs/Order100Gateway/bin/Debug/Order100Gateway.dll --port 18080 --data .data/gateway.json > .data/gateway.log 2>&1 &
  gw=$!
  trap 'kill $sql $gw 2>/dev/null' EXIT
  for _ in $(seq 60); do grep -q listening .data/gateway.log && break; sleep 0.5; done
fi
# Mono names a process after the file it runs from (/proc/<pid>/exe), not after the program: run the program through a link
# (or copy) of the runtime named after it in its bin/, so that its process carries the program's name as on Windows
# (InterOp's StartSyncFromVB looks for a process "Kingdee.SynchDataSrv.UI")
mono=$(readlink -f "$(command -v mono)"); run=${exe%.exe}
cmp -s "$mono" "$run" || ln -f "$mono" "$run" 2>/dev/null || cp -f "$mono" "$run" || run=mono
if [ -z "$DISPLAY" ]; then
  xvfb-run -a "$run" "$exe" "$@"
else
  "$run" "$exe" "$@"
fi
