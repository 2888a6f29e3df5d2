#!/bin/sh
# STAND-IN for the external viewer programs that the viewer library (010) starts and that are not
# here (SV.EXE, ScView.EXE, vncviewer.exe, jre/bin/javaw[.exe], vm_loader.exe, VirtualBox,
# Virtmould); each of those names is a link to this script. It records its name and arguments in
# calls.log beside this script and ends. As an offline EBIAS viewer it changes PARAM.BIN of the
# dataset it opened, unless VIEWER_READ_ONLY is set; as VirtualBox it runs 11 s, longer than a VM
# viewer's start wait, and then changes the .partdata files of the folders among its arguments.
here=$(dirname "$(readlink -f "$0")")
name=$(basename "$0")
echo "$name $*" >> "$here/calls.log"
sleep 1
case "$name" in
SV.EXE|ScView.EXE)
    [ "$1" = EMS ] && shift
    [ -n "$5" ] && [ -z "$VIEWER_READ_ONLY" ] && echo "changed by $name" >> "$1/MACHINES/$2/PARTS/$5/SGM/PARAM.BIN" ;;
VirtualBox)
    sleep 10
    for arg in "$@"; do
        [ -d "$arg" ] && for file in "$arg"/*.partdata; do echo "changed by $name" >> "$file"; done
    done ;;
esac
exit 0
