#!/usr/bin/env bash
# Starts SQLStarter.exe under Mono on a stand-in Windows tree (this machine has no Windows):
#   SQLSTARTER_WINDOWS  folder of the tree (default /tmp/sqlstarter-windows), created when missing, holding
#                       Windows, Program Files, Program Files (x86), ProgramData and the registry (MONO_REGISTRY_PATH)
#   SQLSTARTER_EXE      the program (default bin/Debug/net48/SQLStarter.exe beside this folder)
#   SystemDrive         the boot drive whose free space is checked (default: the tree)
# It sets the Windows variables the program reads, maps '\' in paths to '/' (MONO_IOMAP=drive), puts the stand-in
# programs (setup.exe, sqlcmd.exe, sc.exe) on PATH, runs the program under Xvfb and ends with its exit code.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="${SQLSTARTER_WINDOWS:-/tmp/sqlstarter-windows}"
exe="${SQLSTARTER_EXE:-$here/../bin/Debug/net48/SQLStarter.exe}"

mkdir -p "$root/Windows" "$root/Program Files" "$root/Program Files (x86)" "$root/ProgramData" "$root/registry"

export windir="$root/Windows" SystemDrive="${SystemDrive:-$root}" ProgramData="$root/ProgramData" ALLUSERSPROFILE="$root/ProgramData"
export ProgramFiles="$root/Program Files" ProgramW6432="$root/Program Files"
export MONO_IOMAP=drive MONO_REGISTRY_PATH="$root/registry"
export PATH="$here/SetupStandIn/bin/Debug/net48:$PATH"

exec xvfb-run -a env "PROGRAMFILES(X86)=$root/Program Files (x86)" mono "$exe" "$@"
