#!/usr/bin/env bash
# Starts it all: builds, lays out the resource server's folder and the stand-in APK, serves the
# folder on 127.0.0.1:8101, runs the start example until the hall's component has started, and
# stops the server. Exits as the example does: 0 once the hall's component has started.
#
# usage: bash example/start.sh [PERSISTENT_FOLDER]   (a new empty folder when none is given)
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build example -nologo -v q
bin=example/bin/Debug/net10.0
python3 stubs/make_content.py "$bin/content" "$bin/HallDll.dll"
python3 -m http.server 8101 --bind 127.0.0.1 --directory "$bin/content/server" > "$bin/content/server.log" 2>&1 &
server=$!
trap 'kill $server' EXIT
for i in $(seq 100); do
    (exec 3<>/dev/tcp/127.0.0.1/8101) 2>/dev/null && break
    sleep 0.1
done
dotnet "$bin/Example.dll" "$bin/content/client.apk" "$@"
