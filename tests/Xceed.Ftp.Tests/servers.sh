#!/bin/sh
# Starts the FTP test servers of tests/Xceed.Ftp.Tests on 127.0.0.1 (idempotent; run as root).
#   proftpd A  port 2121: plain FTP, explicit FTPS (AUTH TLS, CCC), MLSD, MODE Z (mod_deflate)
#   proftpd B  port 2122: same, second server for FXP
#   proftpd I  port 2990: implicit FTPS
#   tinyproxy  port 8888: HTTP CONNECT proxy (any port, for the passive data ports)
# Local user ftptest / ftptest-pw; server folders $ROOT/a (A, I) and $ROOT/b (B).
set -e

ROOT=${XCEED_FTP_TEST_ROOT:-/tmp/xceed-ftp-servers}
USER_NAME=ftptest
USER_PASSWORD=ftptest-pw

need=""
command -v proftpd >/dev/null 2>&1 || need="$need proftpd-core"
[ -f /usr/lib/proftpd/mod_tls.so ] || need="$need proftpd-mod-crypto"
command -v tinyproxy >/dev/null 2>&1 || need="$need tinyproxy"
command -v openssl >/dev/null 2>&1 || need="$need openssl"
if [ -n "$need" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq >/dev/null
  apt-get install -y -qq $need >/dev/null
fi

mkdir -p "$ROOT/a" "$ROOT/b" "$ROOT/run" "$ROOT/log" "$ROOT/proxy"
chmod 755 "$ROOT/log"
chmod 755 "$ROOT"

if ! id "$USER_NAME" >/dev/null 2>&1; then
  useradd -M -d "$ROOT/a" -s /bin/sh "$USER_NAME"
fi
echo "$USER_NAME:$USER_PASSWORD" | chpasswd
chown "$USER_NAME" "$ROOT/a" "$ROOT/b"
chmod 777 "$ROOT/a" "$ROOT/b"

if [ ! -f "$ROOT/run/server.pem" ]; then
  openssl req -x509 -nodes -newkey rsa:2048 -days 3650 -subj "/CN=127.0.0.1" \
    -keyout "$ROOT/run/server.key" -out "$ROOT/run/server.pem" >/dev/null 2>&1
  chmod 600 "$ROOT/run/server.key"
fi

# proftpd instance: name port passive-range folder implicit(yes/no)
proftpd_conf() {
  name=$1; port=$2; pasv=$3; folder=$4; implicit=$5
  options="NoSessionReuseRequired AllowClientRenegotiations"
  [ "$implicit" = yes ] && options="UseImplicitSSL $options"
  cat > "$ROOT/run/proftpd-$name.conf" <<CONF
ServerName "xceed-ftp-test-$name"
ServerType standalone
DefaultServer on
DefaultAddress 127.0.0.1
SocketBindTight on
UseIPv6 off
Port $port
PassivePorts $pasv
MasqueradeAddress 127.0.0.1
User nobody
Group nogroup
Umask 022
MaxInstances 50
PidFile $ROOT/run/proftpd-$name.pid
ScoreboardFile $ROOT/run/proftpd-$name.scoreboard
DelayTable none
WtmpLog off
UseReverseDNS off
RequireValidShell off
AuthOrder mod_auth_unix.c
DefaultRoot $folder
AllowOverwrite on
AllowRetrieveRestart on
AllowStoreRestart on
AllowForeignAddress on
TimeoutIdle 120
SystemLog $ROOT/log/proftpd-$name.log
ModulePath /usr/lib/proftpd
<IfModule mod_dso.c>
  LoadModule mod_tls.c
  LoadModule mod_deflate.c
</IfModule>
<IfModule mod_tls.c>
  TLSEngine on
  TLSLog $ROOT/log/tls-$name.log
  TLSProtocol TLSv1.2
  TLSRSACertificateFile $ROOT/run/server.pem
  TLSRSACertificateKeyFile $ROOT/run/server.key
  TLSVerifyClient off
  TLSRequired off
  TLSOptions $options
</IfModule>
<IfModule mod_deflate.c>
  DeflateEngine on
  DeflateLog $ROOT/log/deflate-$name.log
</IfModule>
<Directory />
  AllowOverwrite on
</Directory>
CONF
}

start_proftpd() {
  name=$1
  pid_file="$ROOT/run/proftpd-$name.pid"
  if [ -f "$pid_file" ] && kill -0 "$(cat "$pid_file")" 2>/dev/null; then
    return 0
  fi
  proftpd -c "$ROOT/run/proftpd-$name.conf"
}

proftpd_conf a 2121 "30000 30099" "$ROOT/a" no
proftpd_conf b 2122 "30100 30199" "$ROOT/b" no
proftpd_conf i 2990 "30200 30299" "$ROOT/a" yes
start_proftpd a
start_proftpd b
start_proftpd i

cat > "$ROOT/run/tinyproxy.conf" <<CONF
User nobody
Group nogroup
Port 8888
Listen 127.0.0.1
Timeout 120
PidFile "$ROOT/proxy/tinyproxy.pid"
LogFile "$ROOT/proxy/tinyproxy.log"
LogLevel Info
MaxClients 50
Allow 127.0.0.1
CONF
chmod 777 "$ROOT/proxy"
if ! { [ -f "$ROOT/proxy/tinyproxy.pid" ] && kill -0 "$(cat "$ROOT/proxy/tinyproxy.pid")" 2>/dev/null; }; then
  touch "$ROOT/proxy/tinyproxy.pid"; chmod 666 "$ROOT/proxy/tinyproxy.pid"
  tinyproxy -c "$ROOT/run/tinyproxy.conf"
fi

# Wait until every port answers.
for port in 2121 2122 2990 8888; do
  i=0
  while [ $i -lt 50 ]; do
    if command -v python3 >/dev/null 2>&1 && python3 -c "import socket,sys; s=socket.socket(); s.settimeout(0.2); sys.exit(s.connect_ex(('127.0.0.1',$port)))"; then break; fi
    i=$((i+1)); sleep 0.1
  done
done
echo "FTP test servers ready: ftp://$USER_NAME@127.0.0.1:2121 (A), :2122 (B), :2990 (implicit FTPS), proxy 127.0.0.1:8888; root $ROOT"
