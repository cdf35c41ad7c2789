#!/usr/bin/env bash
# The README's test command: builds everything, starts the local domain controller, and runs
# the xunit tests under Mono (under Xvfb when there is no display). Ends with "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
root=$PWD
if ! dotnet build DalvaRio.slnx -nologo -v q; then
  echo "0 passed, 1 failed"; exit 1
fi
export LD_LIBRARY_PATH="$root/stubs/native/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export PATH="$root/stubs/commands:$PATH"
export MONO_IOMAP=all
# Starts the domain controller for the domain tests, and stops it afterwards only if it
# was not already running.
if ! [ -f /tmp/dalvario-ldap/slapd.pid ] || ! kill -0 "$(cat /tmp/dalvario-ldap/slapd.pid)" 2>/dev/null; then
  bash stubs/ldap/slapd.sh start || { echo "0 passed, 1 failed"; exit 1; }
  trap 'bash stubs/ldap/slapd.sh stop' EXIT
fi
# The activity log's print test prints to a file through an installed printer: Debian's cupsd
# with its PDF printer when there is none.
pgrep -x cupsd >/dev/null || /usr/sbin/cupsd || { echo "0 passed, 1 failed"; exit 1; }
lpstat -p 2>/dev/null | grep -q . || lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
run=(mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
  tests/DalvaRio.Tests/bin/Debug/net48/DalvaRio.Tests.dll -noshadow "$@")
[ -n "${DISPLAY:-}" ] || run=(xvfb-run -a -s "-screen 0 1280x1024x24" "${run[@]}")
out=$(mktemp)
"${run[@]}" 2>&1 | tee "$out"
status=${PIPESTATUS[0]}
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$out" | tail -n 1)
rm -f "$out"
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
if [ -z "$summary" ]; then
  echo "0 passed, 1 failed"; exit 1
fi
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$status" -eq 0 ] && [ "$((failed + errors))" -eq 0 ]
