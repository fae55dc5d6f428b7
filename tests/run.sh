#!/usr/bin/env bash
# Builds the whole solution and runs every test under mono; the results land in
# tests/TestResults/results.xml. Exits non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build POPcon.sln -c Debug -nologo -v q
mkdir -p tests/TestResults
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
# the admin window's tests need a display
MONO_IOMAP=all xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/POPcon.Tests/bin/Debug/net48/POPcon.Tests.dll -noshadow -xml tests/TestResults/results.xml
