#!/usr/bin/env bash
# Runs the Reviso export example against the local stand-ins:
#   run.sh                                       export sample.json, test mode, signup, Block 20
#   run.sh export <data.json> [test|live] [signup | login AGREEMENT USER PASSWORD] [block] [mail]
#   run.sh tables [test|live]
# Builds what is missing, starts stubs/Reviso (and stubs/Smtp with "mail") in the background unless
# something already listens on their port, runs the example under Mono and stops what it started.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$(cd "$here/../.." && pwd)"
[ $# -eq 0 ] && set -- export "$here/sample.json" test signup

exe="$here/bin/Debug/net48/RevisoExport.exe"
[ -f "$exe" ] || dotnet build "$here/RevisoExport.csproj" -nologo -v q
for s in Reviso Smtp; do
  [ -f "$root/stubs/$s/bin/Debug/net10.0/$s.dll" ] || dotnet build "$root/stubs/$s/$s.csproj" -nologo -v q
done

run="$(mktemp -d)"
pids=()
stop() { for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done; }
trap stop EXIT
start() { # name port [folder]
  (echo >/dev/tcp/127.0.0.1/"$2") 2>/dev/null && return 0
  dotnet "$root/stubs/$1/bin/Debug/net10.0/$1.dll" "${@:2}" >"$run/$1.log" 2>&1 & pids+=($!)
  for _ in $(seq 100); do (echo >/dev/tcp/127.0.0.1/"$2") 2>/dev/null && return 0; sleep 0.2; done
  echo "$1 did not start:"; cat "$run/$1.log"; exit 1
}
start Reviso 18181
if [[ " $* " == *" mail "* ]]; then
  # SendRevisoContract sends to smtp.sendgrid.net:587; the stand-in answers for it on loopback.
  grep -q "smtp.sendgrid.net" /etc/hosts || echo "127.0.0.1 smtp.sendgrid.net" >> /etc/hosts
  start Smtp 587 "$run/mail"
fi

cd "$root"
MONO_IOMAP=all mono "$exe" "$@"
if [ -d "$run/mail" ]; then echo "Mail received in $run/mail:"; ls "$run/mail"; fi
