#!/bin/sh
# Starts the SSH test server of tests/Xceed.SSH.Tests on 127.0.0.1 (idempotent; run as root).
#   sshd  port 2223: Debian openssh-server, with the algorithms the SSH classes speak added back
#         (group1/group14-sha1, CBC ciphers, hmac-*-96/md5, ssh-rsa), password, public key and
#         keyboard-interactive (PAM) authentication, the sftp subsystem.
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

need=""
[ -x /usr/sbin/sshd ] || need="$need openssh-server"
command -v ssh-keygen >/dev/null 2>&1 || need="$need openssh-client"
command -v puttygen >/dev/null 2>&1 || need="$need putty-tools"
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
while [ $i -lt 50 ]; do
  if python3 -c "import socket,sys; s=socket.socket(); s.settimeout(0.2); sys.exit(s.connect_ex(('127.0.0.1',$PORT)))" 2>/dev/null; then break; fi
  i=$((i+1)); sleep 0.1
done
echo "SSH test server ready: ssh://$USER_NAME@127.0.0.1:$PORT; keys in $ROOT"
