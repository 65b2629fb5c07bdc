#!/usr/bin/env bash
# Builds everything and runs all tests under Mono, with the stand-ins the tests talk to.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Lorbemex.slnx -nologo -v q

run=$(mktemp -d)
pids=()
stop() { for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done; rm -rf "$run"; }
trap stop EXIT
start() { # name port command...
  local name=$1 port=$2; shift 2
  "$@" >"$run/$name.log" 2>&1 & pids+=($!)
  for _ in $(seq 100); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && return 0; sleep 0.2; done
  echo "$name did not start:"; cat "$run/$name.log"; exit 1
}
[ -f stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll ] && start sqlserver 1433 dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 1433 "$run/sqldata" Sa-Passw0rd
[ -f stubs/Reviso/bin/Debug/net10.0/Reviso.dll ] && start reviso 18181 dotnet stubs/Reviso/bin/Debug/net10.0/Reviso.dll 18181
[ -f stubs/Smtp/bin/Debug/net10.0/Smtp.dll ] && start smtp 587 dotnet stubs/Smtp/bin/Debug/net10.0/Smtp.dll 587 "$run/mail"
[ -f stubs/ContractServer/bin/Debug/net10.0/ContractServer.dll ] && start contract 18183 dotnet stubs/ContractServer/bin/Debug/net10.0/ContractServer.dll 18183
export LORBEMEX_MAIL_DIR="$run/mail"
# The registry Mono keeps in files: a fresh one for each run.
export MONO_REGISTRY_PATH="$run/registry"

xunit=$(find ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48 -name xunit.console.exe | head -1)
set +e
xvfb-run -a mono "$xunit" tests/Lorbemex.Tests/bin/Debug/net48/Lorbemex.Tests.dll -noshadow -parallel none -xml "$run/results.xml"
rc=$?
set -e
python3 - "$run/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
print(f"Tests: {a.get('passed')} passed, {a.get('failed')} failed, {a.get('skipped')} skipped")
PY
exit $rc
