#!/usr/bin/env bash
# Builds the site and the SQL Server stand-in (stubs/), then serves WEBROOT on 127.0.0.1:PORT until stopped:
# the stand-in on SQLPORT with its files in DATA, fastcgi-mono-server4 on PORT+9000, nginx in front.
# Usage: bash start.sh [WEBROOT=src] [PORT=80] [SQLPORT=1433] [DATA=data]
set -e
here=$(dirname "$0")
root=$(realpath "${1:-$here/src}") port=${2:-80} sqlport=${3:-1433} data=$(realpath -m "${4:-$here/data}")
cd "$here"
dotnet build src -v q -nologo > /dev/null
mkdir -p stubs/bin "$data"
mcs -nologo -out:stubs/bin/SqlServer.exe -r:System.Data -r:Mono.Data.Sqlite stubs/SqlServer.cs
tmp=$(mktemp -d)
# Mono restarts the site when web.config is written; its polling watcher lets the writing request finish first.
export MONO_MANAGED_WATCHER=enabled
sed -e "s|@PORT@|$port|g; s|@ROOT@|$root|g; s|@FCGI@|$((port + 9000))|g" nginx.conf > "$tmp/nginx.conf"
trap 'kill $(jobs -p) 2> /dev/null; rm -rf "$tmp"' EXIT
mono stubs/bin/SqlServer.exe "$data" "$sqlport" &
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$((port + 9000)) &
nginx -p "$tmp" -c nginx.conf -e stderr &
wait
