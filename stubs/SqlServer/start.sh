#!/usr/bin/env bash
# Starts the SQL Server stand-in (not the real product): PostgreSQL 15, its setup for ChildCare,
# then the TDS server of this folder in the background; waits until it answers. A second run
# finds it running and does nothing more.
set -euo pipefail
cd "$(dirname "$0")"
port=${SQLSTANDIN_PORT:-1433}

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else sudo -u postgres "$@"; fi; }

if answers; then
    echo "SQL Server stand-in already answers on port $port"
    exit 0
fi
pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start
as_postgres psql -q -v ON_ERROR_STOP=1 -d postgres < setup.sql
dotnet build -nologo -v q -c Release -o bin/run SqlServerStandIn.csproj
nohup dotnet bin/run/SqlServerStandIn.dll > standin.log 2>&1 &
for _ in $(seq 1 60); do
    if answers; then
        echo "SQL Server stand-in answers on port $port"
        exit 0
    fi
    sleep 1
done
echo "SQL Server stand-in did not start; see stubs/SqlServer/standin.log" >&2
exit 1
