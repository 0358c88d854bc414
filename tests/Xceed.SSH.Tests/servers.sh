#!/bin/sh
# Starts the servers of tests/Xceed.SSH.Tests and tests/Xceed.SSH.Client.Tests on 127.0.0.1
# (idempotent; run as root).
#   sshd        port 2223: Debian openssh-server, with the algorithms the SSH classes speak added back
#               (group1/group14-sha1, CBC ciphers, hmac-*-96/md5, ssh-rsa), password, public key and
#               keyboard-interactive (PAM) authentication, the sftp subsystem.
#   sshd        port 2225: the same server, with a banner before authentication
#   microsocks  port 1080: SOCKS5 proxy, RFC 1929 login sshproxy / sshproxy-pw
#   danted      port 1081: SOCKS4 proxy
# Local user ftptest / ftptest-pw (as tests/Xceed.Ftp.Tests/servers.sh has it); its RSA key is in
# $ROOT/user_rsa, in PuTTY v2 form as $ROOT/user_rsa.ppk and, with passphrase $PASSPHRASE,
# $ROOT/user_rsa_passphrase.ppk; $ROOT/stranger_rsa.ppk is a key the server does not know.
set -e

ROOT=${XCEED_SSH_TEST_ROOT:-/tmp/xceed-ssh-servers}
HOME_ROOT=${XCEED_FTP_TEST_ROOT:-/tmp/xceed-ftp-servers}
USER_NAME=ftptest
USER_PASSWORD=ftptest-pw
PASSPHRASE=xceed-key-pw
PORT=2223
PROXY_USER=sshproxy
PROXY_PASSWORD=sshproxy-pw

port_open() {
  python3 -c "import socket,sys; s=socket.socket(); s.settimeout(0.2); sys.exit(s.connect_ex(('127.0.0.1',$1)))"
}

need=""
[ -x /usr/sbin/sshd ] || need="$need openssh-server"
command -v ssh-keygen >/dev/null 2>&1 || need="$need openssh-client"
command -v puttygen >/dev/null 2>&1 || need="$need putty-tools"
command -v microsocks >/dev/null 2>&1 || need="$need microsocks"
[ -x /usr/sbin/danted ] || need="$need dante-server"
command -v python3 >/dev/null 2>&1 || need="$need python3"
if [ -n "$need" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq >/dev/null
  apt-get install -y -qq $need >/dev/null
fi

mkdir -p "$ROOT" "$HOME_ROOT/a" /run/sshd
chmod 755 "$ROOT"

if ! id "$USER_NAME" >/dev/null 2>&1; then
  useradd -M -d "$HOME_ROOT/a" -s /bin/sh "$USER_NAME"
fi
echo "$USER_NAME:$USER_PASSWORD" | chpasswd
chown "$USER_NAME" "$HOME_ROOT/a"
chmod 777 "$HOME_ROOT/a"

[ -f "$ROOT/ssh_host_rsa_key" ] || ssh-keygen -q -t rsa -b 2048 -N '' -f "$ROOT/ssh_host_rsa_key"
if [ ! -f "$ROOT/user_rsa" ]; then
  ssh-keygen -q -t rsa -b 2048 -m PEM -N '' -C "$USER_NAME@xceed-ssh-test" -f "$ROOT/user_rsa"
  puttygen "$ROOT/user_rsa" -O private -o "$ROOT/user_rsa.ppk" --ppk-param version=2
  printf '%s\n' "$PASSPHRASE" > "$ROOT/passphrase"
  puttygen "$ROOT/user_rsa" -O private -o "$ROOT/user_rsa_passphrase.ppk" --ppk-param version=2 --new-passphrase "$ROOT/passphrase"
  rm -f "$ROOT/passphrase"
fi
# a key the server does not know
[ -f "$ROOT/stranger_rsa.ppk" ] || puttygen -t rsa -b 2048 -o "$ROOT/stranger_rsa.ppk" --ppk-param version=2 --new-passphrase /dev/null
cp "$ROOT/user_rsa.pub" "$ROOT/authorized_keys"
chmod 644 "$ROOT/authorized_keys" "$ROOT"/*.ppk

cat > "$ROOT/sshd_config" <<CONF
Port $PORT
ListenAddress 127.0.0.1
HostKey $ROOT/ssh_host_rsa_key
KexAlgorithms diffie-hellman-group14-sha1,diffie-hellman-group1-sha1
HostKeyAlgorithms rsa-sha2-256,rsa-sha2-512,ssh-rsa
PubkeyAcceptedAlgorithms +ssh-rsa
Ciphers +aes128-cbc,aes192-cbc,aes256-cbc,3des-cbc
MACs +hmac-sha1-96,hmac-md5,hmac-md5-96
PasswordAuthentication yes
KbdInteractiveAuthentication yes
PubkeyAuthentication yes
UsePAM yes
Subsystem sftp internal-sftp
StrictModes no
AuthorizedKeysFile $ROOT/authorized_keys
PidFile $ROOT/sshd.pid
CONF

if ! { [ -f "$ROOT/sshd.pid" ] && kill -0 "$(cat "$ROOT/sshd.pid")" 2>/dev/null; }; then
  /usr/sbin/sshd -f "$ROOT/sshd_config" -E "$ROOT/sshd.log"
fi

i=0
while [ $i -lt 50 ] && ! port_open $PORT; do i=$((i+1)); sleep 0.1; done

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
echo "SSH test servers ready: ssh://$USER_NAME@127.0.0.1:$PORT (banner: 2225); keys in $ROOT; SOCKS5 proxy 127.0.0.1:1080 ($PROXY_USER), SOCKS4 proxy 127.0.0.1:1081"
