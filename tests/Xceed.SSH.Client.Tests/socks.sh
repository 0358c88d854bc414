#!/bin/sh
# Starts the SOCKS5 proxy of tests/Xceed.SSH.Client.Tests on 127.0.0.1 (idempotent; run as root):
#   microsocks  port 1080, RFC 1929 login sshproxy / sshproxy-pw
# The sshd the client tests connect through it is started by tests/Xceed.SSH.Tests/servers.sh.
set -e

ROOT=${XCEED_SSH_TEST_ROOT:-/tmp/xceed-ssh-servers}
PROXY_USER=sshproxy
PROXY_PASSWORD=sshproxy-pw

port_open() {
  python3 -c "import socket,sys; s=socket.socket(); s.settimeout(0.2); sys.exit(s.connect_ex(('127.0.0.1',$1)))"
}

if ! command -v microsocks >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq >/dev/null
  apt-get install -y -qq microsocks >/dev/null
fi

mkdir -p "$ROOT"
if ! port_open 1080; then
  setsid microsocks -i 127.0.0.1 -p 1080 -u "$PROXY_USER" -P "$PROXY_PASSWORD" >"$ROOT/microsocks.log" 2>&1 < /dev/null &
  echo $! > "$ROOT/microsocks.pid"
  i=0
  while [ $i -lt 50 ] && ! port_open 1080; do i=$((i+1)); sleep 0.1; done
fi
echo "SOCKS5 proxy ready: 127.0.0.1:1080 ($PROXY_USER)"
