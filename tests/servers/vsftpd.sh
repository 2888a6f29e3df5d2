#!/usr/bin/env bash
# Starts (start) or stops (stop) Debian's vsftpd on 127.0.0.1:21 (passive mode) for the tests,
# with the accounts that 012's PartsFtp uses: the local user EMS-SMB with the password fixed there,
# and an anonymous account with upload and delete. Each gets data/ and data/datarecorder/ below its
# login folder. Needs root.
set -e
dir=/tmp/zenvarel-vsftpd
ftp=/tmp/zenvarel-ftp
case "$1" in
start)
    mkdir -p "$dir" /var/run/vsftpd/empty
    id EMS-SMB >/dev/null 2>&1 || useradd --badname -m -d "$ftp/EMS-SMB" -s /bin/bash EMS-SMB
    echo 'EMS-SMB:<ftp-password>' | chpasswd
    mkdir -p "$ftp/EMS-SMB/data/datarecorder" "$ftp/anon/data/datarecorder"
    chown -R EMS-SMB "$ftp/EMS-SMB"
    chown root "$ftp/anon"; chmod 555 "$ftp/anon"
    chown -R ftp "$ftp/anon/data"
    cat > "$dir/vsftpd.conf" <<CFG
listen=YES
listen_address=127.0.0.1
listen_port=21
background=NO
local_enable=YES
write_enable=YES
local_umask=022
anonymous_enable=YES
no_anon_password=YES
anon_root=$ftp/anon
anon_upload_enable=YES
anon_mkdir_write_enable=YES
anon_other_write_enable=YES
anon_umask=022
pasv_enable=YES
pasv_address=127.0.0.1
pasv_min_port=40100
pasv_max_port=40199
seccomp_sandbox=NO
pam_service_name=vsftpd
secure_chroot_dir=/var/run/vsftpd/empty
xferlog_enable=YES
vsftpd_log_file=$dir/vsftpd.log
CFG
    [ -f "$dir/vsftpd.pid" ] && kill -0 "$(cat "$dir/vsftpd.pid")" 2>/dev/null && exit 0
    if (exec 3<>/dev/tcp/127.0.0.1/21) 2>/dev/null; then
        echo "port 21 is held by a server this script did not start; stop it first" >&2; exit 1
    fi
    /usr/sbin/vsftpd "$dir/vsftpd.conf" </dev/null >>"$dir/vsftpd.out" 2>&1 &
    echo $! > "$dir/vsftpd.pid"
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/21) 2>/dev/null && exit 0; sleep 0.1; done
    echo "vsftpd did not start" >&2; exit 1
    ;;
stop)
    [ -f "$dir/vsftpd.pid" ] && kill "$(cat "$dir/vsftpd.pid")" 2>/dev/null; rm -f "$dir/vsftpd.pid"
    ;;
esac
