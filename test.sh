#!/bin/bash
# Builds every part of the solution and runs every test assembly under Mono.
# Installs what is missing with apt-get; prints "N passed, N failed"; exits non-zero on a failure.
set -u
cd "$(dirname "$0")"

need=()
for p in mono-complete xvfb xauth cups libcups2-dev libcurl4-openssl-dev gcc; do
    dpkg -s "$p" >/dev/null 2>&1 || need+=("$p")
done
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${need[@]}" || exit 1
fi

if [ -f stubs/build.sh ]; then
    bash stubs/build.sh || { echo "stub build failed"; exit 1; }
fi
dotnet build EasyLayoutPrint.sln -nologo -v q -clp:ErrorsOnly || { echo "build failed"; exit 1; }

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
# The launcher's tests need the CUPS scheduler: start one when none runs, and end it at the end
# (by its pid file: a test restarts it).
cupsd_started=0
if ! kill -0 "$(cat /run/cups/cupsd.pid 2>/dev/null)" 2>/dev/null; then cupsd && cupsd_started=1; fi
export MONO_IOMAP=all
passed=0; failed=0; status=0
for dll in bin/Debug/*.Tests.dll; do
    log=$(mktemp)
    xvfb-run -a mono "$runner" "$dll" -noshadow -parallel none 2>&1 | tee "$log"
    [ "${PIPESTATUS[0]}" -eq 0 ] || status=1
    line=$(grep -E "^\s*[^ ]+\s+Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$log" | tail -1)
    if [ -z "$line" ]; then status=1; fi
    total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/'); errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
    fails=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/'); skips=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
    passed=$((passed + ${total:-0} - ${fails:-0} - ${skips:-0})); failed=$((failed + ${fails:-0} + ${errors:-0}))
    rm -f "$log"
done
[ "$cupsd_started" -eq 1 ] && kill "$(cat /run/cups/cupsd.pid)"
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$status" -eq 0 ]
