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
background=YES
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
    pgrep -f "vsftpd $dir/vsftpd.conf" >/dev/null && exit 0
    # A vsftpd that the package started with Debian's configuration would hold port 21.
    pkill -x vsftpd 2>/dev/null && sleep 1
    /usr/sbin/vsftpd "$dir/vsftpd.conf"
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/21) 2>/dev/null && exit 0; sleep 0.1; done
    echo "vsftpd did not start" >&2; exit 1
    ;;
stop)
    pkill -f "vsftpd $dir/vsftpd.conf" 2>/dev/null || true
    ;;
esac
