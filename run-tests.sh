#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under mono (net472 console runner).
set -e
cd "$(dirname "$0")"
dotnet build REGPOKLADNA.sln -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
export MONO_IOMAP=all
xvfb-run -a mono "$runner" tests/bin/Debug/CALLAZA.Tests.dll -parallel none "$@"
