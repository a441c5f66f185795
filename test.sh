#!/usr/bin/env bash
# Builds everything, runs the xunit tests under Mono and ends with "N passed, N failed".
set -u
cd "$(dirname "$0")"
dotnet build stubs/WelririxHost/WelririxHost.csproj -nologo -v q || exit 1
dotnet build tests/Welririx.CDR.CodeEnforcement.Tests.csproj -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
out=$(mktemp)
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
	tests/bin/Debug/net48/Welririx.CDR.CodeEnforcement.Tests.dll -noshadow | tee "$out"
summary=$(grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$out" | tail -n 1)
rm -f "$out"
read -r total errors failed skipped <<<"$(echo "$summary" | grep -oE '[0-9]+' | tr '\n' ' ')"
if [ -z "${total:-}" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$failed" -eq 0 ] && [ "$errors" -eq 0 ] && [ "$total" -gt 0 ]
