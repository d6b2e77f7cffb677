#!/usr/bin/env bash
# Builds everything and starts the stand-ins on this machine (installing Mono and MariaDB when missing), then
#   bash run.sh test               runs the xunit tests under Mono
#   bash run.sh host S_… [S_…]     runs the named jobs through examples/AutoServiceHost
# The outside services stand-in serves $PLATFORM_DATA (default examples/AutoServiceHost/platform-data.json).
# The jobs run in the zh_CN.GB2312 locale, as on their Windows host (GetPYChar reads GB2312 codes), built under .run/.
set -e
export LANG=C.UTF-8
root=$(cd "$(dirname "$0")" && pwd)
cd "$root"
if ! command -v mono >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi
if [ ! -f /usr/share/i18n/locales/zh_CN ] || [ ! -f /usr/share/i18n/charmaps/GB2312.gz ]; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y locales
fi
mkdir -p .run/locale
[ -d .run/locale/zh_CN.GB2312 ] || localedef -i zh_CN -f GB2312 .run/locale/zh_CN.GB2312
jobs_locale=(env LANG=zh_CN.GB2312 LOCPATH="$root/.run/locale")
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
    "${jobs_locale[@]}" mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
      tests/bin/Debug/net48/Tests.dll -noshadow -xml .run/tests.xml || status=$?
    grep -o '<assembly [^>]*>' .run/tests.xml | sed -E 's/.* passed="([0-9]+)" failed="([0-9]+)".*/\1 passed, \2 failed/'
    exit $status ;;
  host)
    shift
    cd examples/AutoServiceHost/bin/Debug/net48 && "${jobs_locale[@]}" mono AutoServiceHost.exe "$@" ;;
esac
