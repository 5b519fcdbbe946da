#!/usr/bin/env bash
# Makes (up) or removes (down) two network namespaces joined by a veth pair, so that the
# broadcasts and mDNS multicast of a run never reach this machine's own network card:
#   rfid-tool  10.55.0.1/24  (the tool, the library's example, the tests)
#   rfid-board 10.55.0.2/24  (the board stand-in)
# Run as root: bash stubs/netns.sh up | down
set -eu
A=rfid-tool B=rfid-board
down() {
  ip netns del "$A" 2>/dev/null || true
  ip netns del "$B" 2>/dev/null || true
}
case "${1:-up}" in
  up)
    down
    ip netns add "$A"
    ip netns add "$B"
    ip link add rfid-veth0 netns "$A" type veth peer name rfid-veth1 netns "$B"
    ip -n "$A" addr add 10.55.0.1/24 dev rfid-veth0
    ip -n "$B" addr add 10.55.0.2/24 dev rfid-veth1
    for ns in "$A" "$B"; do ip -n "$ns" link set lo up; done
    ip -n "$A" link set rfid-veth0 up
    ip -n "$B" link set rfid-veth1 up
    ip -n "$A" route add default via 10.55.0.2
    ip -n "$B" route add default via 10.55.0.1
    ;;
  down) down ;;
  *) echo "usage: $0 up|down" >&2; exit 2 ;;
esac
