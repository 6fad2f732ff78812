#!/bin/bash
# Builds the native stand-ins: every stubs/*/Makefile, output into bin/Debug/.
set -e
cd "$(dirname "$0")"
mkdir -p ../bin/Debug
for mk in */Makefile; do
    [ -f "$mk" ] && make -s -C "$(dirname "$mk")" OUT="$(cd ../bin/Debug && pwd)"
done
exit 0
