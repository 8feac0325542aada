#!/usr/bin/env bash
# ./start.sh <program> [args]: builds the program and starts it under Mono (through xvfb-run where there is no display).
cd "$(dirname "$0")"
case "$1" in
  Kingdee.SynchDataSrv.UI|Kingdee.UploadOrderStatus) proj=build/$1/$1.csproj ;;
  KisHost) proj=examples/KisHost/KisHost.csproj ;;
  *) echo "usage: ./start.sh Kingdee.SynchDataSrv.UI | Kingdee.UploadOrderStatus | KisHost [args]" >&2; exit 2 ;;
esac
name=$1; shift
exe=$(dirname "$proj")/bin/Debug/$name.exe
if [ ! -f "$proj" ]; then echo "$name is not in the build yet" >&2; exit 1; fi
out=$(dotnet build "$proj" -nologo -v:q 2>&1) || { echo "$out"; exit 1; }
if [ ! -f "$exe" ]; then echo "$name is not in the build yet: it does not build a program" >&2; exit 1; fi
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a mono "$exe" "$@"
fi
exec mono "$exe" "$@"
