#!/usr/bin/env bash
# Builds the native stand-ins (stubs/*/*.c) and the solution into bin/; "bash build.sh test"
# then runs the tests under Xvfb and ends with "N passed, N failed".
set -eu
cd "$(dirname "$0")"
mkdir -p bin bin/tests
for dir in stubs/*/; do
  name=$(basename "$dir")
  if ls "$dir"*.c >/dev/null 2>&1; then
    gcc -shared -fPIC -O2 -Wall -o "bin/lib$name.so" "$dir"*.c -lX11 -lXtst -lpthread -ldl
    cp "bin/lib$name.so" bin/tests/
  fi
done
for script in stubs/*/*.exe; do
  [ -e "$script" ] || continue
  install -m 755 "$script" bin/
  install -m 755 "$script" bin/tests/
done
dotnet build DrasaVia.slnx -nologo -v q -clp:ErrorsOnly
[ "${1:-}" = test ] || exit 0

export MONO_IOMAP=all PATH="$PWD/bin:$PATH"
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe)
set +e
xvfb-run -a -s "-screen 0 1024x768x24" mono "$runner" bin/tests/Tests.dll -noshadow -parallel none | tee bin/tests/result.txt
code=${PIPESTATUS[0]}
set -e
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' bin/tests/result.txt | tail -1)
if [ -z "$summary" ]; then
  echo "The test runner stopped before its summary."
  echo "0 passed, 1 failed"
  exit 1
fi
read -r total errors failed skipped <<<"$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
exit "$code"
