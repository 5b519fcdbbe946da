#!/usr/bin/env bash
# Builds everything and runs all tests, inside the tool-side network namespace of
# stubs/netns.sh, so that no broadcast or multicast reaches this machine's own network card.
# Installs what is missing first (Debian's Mono, Xvfb, socat). Run as root.
set -euo pipefail
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null || need+=(mono-devel libmono-system-windows-forms4.0-cil)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
command -v socat >/dev/null || need+=(socat)
command -v ip >/dev/null || need+=(iproute2)
command -v gcc >/dev/null || need+=(gcc libc6-dev)
if ((${#need[@]})); then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
gcc -shared -fPIC -o stubs/serial/modemshim.so stubs/serial/modemshim.c -ldl
dotnet build
trap 'bash stubs/netns.sh down' EXIT
bash stubs/netns.sh up
ip netns exec rfid-tool env LD_PRELOAD="$PWD/stubs/serial/modemshim.so" \
  xvfb-run -a dotnet test --no-build "$@"
