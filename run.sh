#!/usr/bin/env bash
# Builds everything and starts the stand-ins on this machine (installing Mono and MariaDB when missing), then
#   bash run.sh test               runs the xunit tests under Mono
#   bash run.sh host S_… [S_…]     runs the named jobs through examples/AutoServiceHost
# The outside services stand-in serves $PLATFORM_DATA (default examples/AutoServiceHost/platform-data.json).
set -e
export LANG=C.UTF-8
root=$(cd "$(dirname "$0")" && pwd)
cd "$root"
if ! command -v mono >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi
bash stubs/db/start.sh
for project in stubs/PlatformServices tests examples/AutoServiceHost; do
  dotnet build -nologo -v q "$project"
done
port=18080
mkdir -p .run
[ -f .run/platform.pid ] && kill "$(cat .run/platform.pid)" 2>/dev/null && sleep 1
nohup mono stubs/PlatformServices/bin/Debug/net48/PlatformServices.exe $port \
  "${PLATFORM_DATA:-$root/examples/AutoServiceHost/platform-data.json}" > .run/platform.log 2>&1 &
echo $! > .run/platform.pid
for i in $(seq 30); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 1; done
case "$1" in
  test)
    status=0
    mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
      tests/bin/Debug/net48/Tests.dll -noshadow -xml .run/tests.xml || status=$?
    grep -o '<assembly [^>]*>' .run/tests.xml | sed -E 's/.* passed="([0-9]+)" failed="([0-9]+)".*/\1 passed, \2 failed/'
    exit $status ;;
  host)
    shift
    cd examples/AutoServiceHost/bin/Debug/net48 && mono AutoServiceHost.exe "$@" ;;
esac
