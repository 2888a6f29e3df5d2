#!/usr/bin/env bash
# Starts (start) or stops (stop) Debian's openssh-server on 127.0.0.1:22 for the tests, with a
# private configuration and the test user x2fitest (password x2fi-Test1), who owns the
# group-writable SFTP part-data folder /tmp/zenvarel-sftp/data/. Needs root.
set -e
dir=/tmp/zenvarel-sshd
case "$1" in
start)
    mkdir -p "$dir" /run/sshd
    id x2fitest >/dev/null 2>&1 || useradd -m -s /bin/bash x2fitest
    echo 'x2fitest:x2fi-Test1' | chpasswd
    mkdir -p /tmp/zenvarel-sftp/data/datarecorder
    chown -R x2fitest /tmp/zenvarel-sftp
    chmod 775 /tmp/zenvarel-sftp/data
    [ -f "$dir/host_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$dir/host_ed25519"
    [ -f "$dir/host_rsa" ] || ssh-keygen -q -t rsa -b 2048 -N '' -f "$dir/host_rsa"
    cat > "$dir/sshd_config" <<CFG
ListenAddress 127.0.0.1
Port 22
HostKey $dir/host_ed25519
HostKey $dir/host_rsa
PasswordAuthentication yes
KbdInteractiveAuthentication no
UsePAM yes
AllowTcpForwarding yes
PidFile $dir/sshd.pid
Subsystem sftp internal-sftp
CFG
    if ! { [ -f "$dir/sshd.pid" ] && kill -0 "$(cat "$dir/sshd.pid")" 2>/dev/null; }; then
        /usr/sbin/sshd -f "$dir/sshd_config" -E "$dir/sshd.log"
    fi
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/22) 2>/dev/null && exit 0; sleep 0.1; done
    echo "sshd did not start" >&2; exit 1
    ;;
stop)
    [ -f "$dir/sshd.pid" ] && kill "$(cat "$dir/sshd.pid")" 2>/dev/null; rm -f "$dir/sshd.pid"
    ;;
esac
