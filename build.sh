#!/usr/bin/env bash
# The one command: installs what the build and the tests need, restores, builds the solution and runs every test project.
set -euo pipefail
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null 2>&1 || need+=(mono-complete)
command -v xvfb-run >/dev/null 2>&1 || need+=(xvfb)
command -v setsid >/dev/null 2>&1 || need+=(util-linux)
command -v cc >/dev/null 2>&1 || need+=(gcc)
if [ ${#need[@]} -gt 0 ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq --no-install-recommends "${need[@]}" >/dev/null
fi

export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 MONO_IOMAP=all
dotnet restore Build.slnx
dotnet build Build.slnx --no-restore -c Release -nologo -clp:ErrorsOnly -m
log=$(mktemp)
set +e
dotnet test Build.slnx --no-build -c Release -nologo -m:1 --blame-hang-timeout 10m --blame-hang-dump-type none 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
set -e
grep -E '^(Passed|Failed)!' "$log" | awk -F'[:,]' '{f+=$2; p+=$4; s+=$6} END {printf "Tests: %d passed, %d failed, %d skipped\n", p, f, s}'
rm -f "$log"
exit $rc
