#!/usr/bin/env bash
# The README's start command: builds the program when it is missing or older than its sources,
# then runs the program under Mono with the Windows stand-ins of stubs/ (native libraries on
# LD_LIBRARY_PATH, commands on PATH), under Xvfb when there is no display. Arguments pass
# through to the program: ./start.sh -silent starts it in the tray.
set -u
cd "$(dirname "$0")"
root=$PWD
exe=DalvaRio.ProcessManager/bin/Debug/net48/DalvaRio.ProcessManager.exe
if [ ! -f "$exe" ] || [ -n "$(find DalvaRio.*/ stubs -newer "$exe" \( -name '*.cs' -o -name '*.c' -o -name '*.resx' -o -name '*.csproj' -o -name '*.h' -o -name Makefile -o -name '*.png' -o -name '*.ico' \) -not -path '*/obj*' -not -path '*/bin*' -print -quit)" ]; then
  dotnet build DalvaRio.slnx -nologo -v q || exit 1
fi
export LD_LIBRARY_PATH="$root/stubs/native/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export PATH="$root/stubs/commands:$PATH"
export MONO_IOMAP=all
run=(mono "$exe" "$@")
[ -n "${DISPLAY:-}" ] || run=(xvfb-run -a -s "-screen 0 1280x1024x24" "${run[@]}")
exec "${run[@]}"
