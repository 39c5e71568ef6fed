#!/usr/bin/env bash
# Installs what a new machine lacks (Debian's mono with WinForms, xvfb, gcc), builds the library,
# the stand-in of stubs/iOPC2 and the tests, and runs the tests under mono inside xvfb-run.
set -euo pipefail
cd "$(dirname "$0")/.."

need=()
[ -f /usr/lib/mono/4.5/System.Windows.Forms.dll ] || need+=(mono-devel)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
command -v gcc >/dev/null || need+=(gcc libc6-dev)
if [ ${#need[@]} -gt 0 ]; then
	sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
	$sudo apt-get update -q
	DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -q --no-install-recommends "${need[@]}"
fi

dotnet build tests/Solvonex.OPC.Tests.csproj -c Release -nologo -v q
packages="${NUGET_PACKAGES:-$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')}"
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
	tests/bin/Release/net48/Solvonex.OPC.Tests.dll -parallel none -noappdomain "$@"
