#!/bin/sh
# Starts the servers of tests/Xceed.SSH.Client.Tests on 127.0.0.1 (idempotent; run as root), after
# the sshd of tests/Xceed.SSH.Tests/servers.sh (port 2223):
#   microsocks  port 1080: SOCKS5 proxy, RFC 1929 login sshproxy / sshproxy-pw
#   sshd        port 2225: the same server, with a banner before authentication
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

# The sshd script sits beside this one as sshd.sh in the tests' output folder.
here=$(dirname "$0")
if [ -f "$here/sshd.sh" ]; then sh "$here/sshd.sh"; else sh "$here/../Xceed.SSH.Tests/servers.sh"; fi

if ! port_open 1080; then
  setsid microsocks -i 127.0.0.1 -p 1080 -u "$PROXY_USER" -P "$PROXY_PASSWORD" >"$ROOT/microsocks.log" 2>&1 < /dev/null &
  echo $! > "$ROOT/microsocks.pid"
  i=0
  while [ $i -lt 50 ] && ! port_open 1080; do i=$((i+1)); sleep 0.1; done
fi
printf 'Xceed SSH test banner\n' > "$ROOT/banner.txt"
if ! { [ -f "$ROOT/sshd-banner.pid" ] && kill -0 "$(cat "$ROOT/sshd-banner.pid")" 2>/dev/null; }; then
  /usr/sbin/sshd -f "$ROOT/sshd_config" -o Port=2225 -o Banner="$ROOT/banner.txt" -o PidFile="$ROOT/sshd-banner.pid" -E "$ROOT/sshd-banner.log"
  i=0
  while [ $i -lt 50 ] && ! port_open 2225; do i=$((i+1)); sleep 0.1; done
fi
echo "SOCKS5 proxy ready: 127.0.0.1:1080 ($PROXY_USER); sshd with banner: 127.0.0.1:2225"
