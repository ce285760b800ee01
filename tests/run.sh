#!/usr/bin/env bash
# Builds the site and the tests, starts the site on 127.0.0.1 (port PS_TEST_PORT, default 8089)
# for the site tests, runs every test and stops the site.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
port=${PS_TEST_PORT:-8089}
dotnet build "$root/tests/PSWebReports.Tests.csproj" -nologo -v quiet || exit 1

mkdir -p "$root/.run"
"$root/start.sh" "$port" > "$root/.run/test-site.log" 2>&1 &
site=$!
for i in $(seq 60); do
    curl -sf -o /dev/null "http://127.0.0.1:$port/Oops.aspx" && break
    sleep 1
done

# The runner runs from the tests' folder with their configuration: once System.Web is loaded,
# Mono reads the connection string from the configuration of the program that runs.
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
cd "$root/tests/bin"
cp "$packages/xunit.runner.console/2.9.3/tools/net452/"*.* .
cp PSWebReports.Tests.dll.config xunit.console.exe.config
PS_SITE_URL="http://127.0.0.1:$port/" mono xunit.console.exe PSWebReports.Tests.dll -noshadow -appdomains denied
result=$?
kill "$site"
wait "$site"
exit $result
