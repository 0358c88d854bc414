#!/bin/sh
# Starts the servers of tests/Xceed.SSH.Client.Tests on 127.0.0.1 (idempotent; run as root), after
# the sshd of tests/Xceed.SSH.Tests/servers.sh (port 2223):
#   microsocks  port 1080: SOCKS5 proxy, RFC 1929 login sshproxy / sshproxy-pw
#   danted      port 1081: SOCKS4 proxy
#   sshd        port 2225: the same server, with a banner before authentication
set -e

ROOT=${XCEED_SSH_TEST_ROOT:-/tmp/xceed-ssh-servers}
PROXY_USER=sshproxy
PROXY_PASSWORD=sshproxy-pw

port_open() {
  python3 -c "import socket,sys; s=socket.socket(); s.settimeout(0.2); sys.exit(s.connect_ex(('127.0.0.1',$1)))"
}

need=""
command -v microsocks >/dev/null 2>&1 || need="$need microsocks"
[ -x /usr/sbin/danted ] || need="$need dante-server"
if [ -n "$need" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq >/dev/null
  apt-get install -y -qq $need >/dev/null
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
cat > "$ROOT/danted.conf" <<CONF
logoutput: $ROOT/danted.log
internal: 127.0.0.1 port = 1081
external: 127.0.0.1
socksmethod: none
clientmethod: none
user.privileged: root
user.unprivileged: nobody
client pass { from: 127.0.0.0/8 to: 0.0.0.0/0 }
socks pass {
  from: 127.0.0.0/8 to: 0.0.0.0/0
  protocol: tcp
  log: connect
}
CONF
if ! port_open 1081; then
  /usr/sbin/danted -D -f "$ROOT/danted.conf" -p "$ROOT/danted.pid"
  i=0
  while [ $i -lt 50 ] && ! port_open 1081; do i=$((i+1)); sleep 0.1; done
fi

printf 'Xceed SSH test banner\n' > "$ROOT/banner.txt"
if ! { [ -f "$ROOT/sshd-banner.pid" ] && kill -0 "$(cat "$ROOT/sshd-banner.pid")" 2>/dev/null; }; then
  /usr/sbin/sshd -f "$ROOT/sshd_config" -o Port=2225 -o Banner="$ROOT/banner.txt" -o PidFile="$ROOT/sshd-banner.pid" -E "$ROOT/sshd-banner.log"
  i=0
  while [ $i -lt 50 ] && ! port_open 2225; do i=$((i+1)); sleep 0.1; done
fi
echo "SOCKS5 proxy ready: 127.0.0.1:1080 ($PROXY_USER); SOCKS4 proxy: 127.0.0.1:1081; sshd with banner: 127.0.0.1:2225"
