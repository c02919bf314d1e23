#!/usr/bin/env bash
# Starts DrasaVia as its host program does: bash start.sh HANDLE [SCANNER_FILE]
# HANDLE is the host window's handle; each line appended to SCANNER_FILE is one scan.
# Starts Xvfb when no display is set. Run "bash build.sh" first.
set -eu
cd "$(dirname "$0")/bin"
export ISP_SCANNER_FILE="$(realpath -m "${2:-${ISP_SCANNER_FILE:-scanner.txt}}")" MONO_IOMAP=all
echo "scanner input file: $ISP_SCANNER_FILE"
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a mono DrasaVia.exe "$1"
fi
exec mono DrasaVia.exe "$1"
