#!/usr/bin/env bash
# Installs what is missing (Debian's mono-devel, xvfb, xauth, gcc), builds src/, stubs/, tests/ and the example,
# and runs the tests under Mono in a virtual X display.
set -euo pipefail
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null || need+=(mono-devel)
command -v xvfb-run >/dev/null || need+=(xvfb)
command -v xauth >/dev/null || need+=(xauth)
command -v gcc >/dev/null || need+=(gcc)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

dotnet build tests/ObjProjects.Tests.csproj -nologo -v q -clp:ErrorsOnly
dotnet build examples/ObjProjectsHost -nologo -v q -clp:ErrorsOnly
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"

# The package names paths the Windows way; MONO_IOMAP lets Mono map backslashes to the disk.
export MONO_IOMAP=all
set +e
xvfb-run -a mono "$runner" tests/bin/Debug/net48/ObjProjects.Tests.dll -noappdomain | tee /tmp/objprojects-tests.log
status=${PIPESTATUS[0]}
set -e
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" /tmp/objprojects-tests.log | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
exit "$status"
