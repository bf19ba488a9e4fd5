#!/bin/sh
# Starts one of the terminals under the stand-ins of stubs/: the stand-in servers in the
# background, then the program (it needs an X display; on a machine without one, run this
# under xvfb-run).
#   ./run.sh b2b [Edition] [web]  B2B terminal, edition of Properties/Resources.xml unless one is named;
#                            web: the trade folder gets the web trade page (stubs/trade/index.html)
#   ./run.sh b2c             B2C terminal
#   ./run.sh mvvm            Mvvm terminal
set -e
cd "$(dirname "$0")"
case "${1:-b2b}" in
  b2b) project=DrabeTia.B2BApp/DrabeTia.B2BApp.csproj ;;
  b2c) project=DrabeTia.B2CApp/DrabeTia.B2CApp.csproj ;;
  mvvm) project=DrabeTia.Mvvm/DrabeTia.Mvvm.csproj ;;
  *) echo "usage: $0 b2b [Edition] | b2c | mvvm" >&2; exit 2 ;;
esac
dotnet build stubs/Servers/Servers.csproj
dotnet build "$project"
if [ "${1:-b2b}" = b2b ]; then
  out=DrabeTia.B2BApp/bin/Debug/net10.0/Properties
  cp DrabeTia.B2BApp/Properties/Resources.xml "$out/Resources.xml"
  edition=${2#web}
  [ -z "$edition" ] || sed -i "s|<ProductTypeName>.*</ProductTypeName>|<ProductTypeName>$edition</ProductTypeName>|" "$out/Resources.xml"
  rm -f "$out/../transaction/index.html"
  [ "$2" != web ] && [ "$3" != web ] || cp stubs/trade/index.html "$out/../transaction/index.html"
fi
dotnet run --no-build --project stubs/Servers/Servers.csproj &
servers=$!
trap 'kill $servers' EXIT INT TERM
# the SDK's HTTP requests go through the web stand-in; the stand-ins themselves are reached directly;
# https ones trust the root the web stand-in writes at its start
export http_proxy=http://127.0.0.1:18630 https_proxy=http://127.0.0.1:18630 no_proxy=127.0.0.1,localhost
export SSL_CERT_FILE="$PWD/stubs/Servers/bin/Debug/net10.0/web-root.pem"
dotnet run --no-build --project "$project"
