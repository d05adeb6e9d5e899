#!/usr/bin/env bash
# Starts the program on this machine, all on 127.0.0.1: PostgreSQL with the hospital database, the SQL Server
# stand-in (stubs/SqlServer) on port 14330, Mono's ASP.NET on FastCGI port 9000 and nginx on port 8080.
# Run it again to restart them; logs are in .run/.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
mkdir -p .run

pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start
as_postgres() { runuser -u postgres -- psql -tAc "$1"; }
[ "$(as_postgres "select 1 from pg_roles where rolname='med'")" = 1 ] || as_postgres "create role med login password 'med'"
[ "$(as_postgres "select 1 from pg_database where datname='hospital'")" = 1 ] || as_postgres "create database hospital owner med"
PGPASSWORD=med psql -q -h 127.0.0.1 -U med -d hospital -v ON_ERROR_STOP=1 -f db/schema.sql

for pidfile in .run/*.pid; do
    [ -f "$pidfile" ] || continue
    pid=$(cat "$pidfile"); rm -f "$pidfile"
    kill "$pid" 2>/dev/null || continue
    while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
done

dotnet build stubs/SqlServer -c Release -o .run/sqlserver -v q -nologo
nohup dotnet .run/sqlserver/SqlServer.dll 14330 "Host=127.0.0.1;Username=med;Password=med;Database=hospital;Options=-c DateStyle=ISO,MDY" \
    >.run/sqlserver.log 2>&1 &
echo $! >.run/sqlserver.pid
LANG=C nohup fastcgi-mono-server4 /applications=/:"$root/src/" /socket=tcp:127.0.0.1:9000 >.run/fastcgi.log 2>&1 &
echo $! >.run/fastcgi.pid
nginx -p "$root/" -c conf/nginx.conf

# the first request compiles the pages
for _ in $(seq 120); do
    curl -sf -o /dev/null http://127.0.0.1:8080/AccountDeptUserid.aspx && break
    sleep 1
done
curl -sf -o /dev/null http://127.0.0.1:8080/AccountDeptUserid.aspx
echo "Open http://127.0.0.1:8080/AccountDeptUserid.aspx"
