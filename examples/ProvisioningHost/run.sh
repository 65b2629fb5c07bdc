#!/bin/bash
# Runs the ProvisioningHost example (the host's part for Lorbemex.LorvaRex.Provisioning) under mono.
# Builds what is missing, starts the SQL Server stand-in (port 1433) and the contract server stand-in
# (port 18183) unless they already answer, and stops the ones it started on exit.
# Usage: examples/ProvisioningHost/run.sh <command> [arguments]   (see Program.cs; no arguments: usage)
# SQLSERVER_DATA: the SQL Server stand-in's data folder (default ~/.lorbemex/sqlserver).
set -e
ROOT=$(cd "$(dirname "$0")/../.." && pwd)
HOST_EXE=$ROOT/examples/ProvisioningHost/bin/Debug/net48/ProvisioningHost.exe
SQLSERVER_DLL=$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll
CONTRACT_DLL=$ROOT/stubs/ContractServer/bin/Debug/net10.0/ContractServer.dll
SQLSERVER_DATA=${SQLSERVER_DATA:-$HOME/.lorbemex/sqlserver}

[ -f "$HOST_EXE" ] || dotnet build "$ROOT/examples/ProvisioningHost/ProvisioningHost.csproj"
[ -f "$SQLSERVER_DLL" ] || dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj"
[ -f "$CONTRACT_DLL" ] || dotnet build "$ROOT/stubs/ContractServer/ContractServer.csproj"

STARTED=()
trap 'for pid in "${STARTED[@]}"; do kill "$pid" 2>/dev/null || true; done' EXIT

port_open()
{
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

# start <port> <dotnet program and arguments...>
start()
{
    local port=$1
    shift
    port_open "$port" && return 0
    dotnet "$@" >"/tmp/lorbemex-$port.log" 2>&1 &
    STARTED+=($!)
    for _ in $(seq 1 100); do
        port_open "$port" && return 0
        sleep 0.2
    done
    echo "Port $port does not answer: see /tmp/lorbemex-$port.log" >&2
    exit 1
}

mkdir -p "$SQLSERVER_DATA"
start 1433 "$SQLSERVER_DLL" 1433 "$SQLSERVER_DATA" Sa-Passw0rd
start 18183 "$CONTRACT_DLL" 18183

cd "$(dirname "$HOST_EXE")"
if [ -n "$DISPLAY" ]; then
    MONO_IOMAP=all mono "$HOST_EXE" "$@"
else
    xvfb-run -a env MONO_IOMAP=all mono "$HOST_EXE" "$@"
fi
