#!/bin/bash
# Builds the game and runs its tests. Without DISPLAY it starts its own X server
# (Xvfb 1920x1080, a free display) with openbox, which the fullscreen game needs.
cd "$(dirname "$0")/.." || exit 1
export ALSOFT_DRIVERS=null
if [ -z "$DISPLAY" ]; then
    exec xvfb-run -a -s '-screen 0 1920x1080x24' env WITH_WM=1 bash "$0" "$@"
fi
if [ -n "$WITH_WM" ]; then openbox & wm=$!; sleep 1; fi
log=$(mktemp)
dotnet build -v q -nologo -clp:ErrorsOnly stubs/Launcher/Launcher.csproj || exit 1
rc=0
for tests in tests/EgyptianDreams.Tests tests/EgyptianDreams.JobTests; do
    dotnet test $tests "$@" 2>&1 | tee -a "$log"
    [ ${PIPESTATUS[0]} -eq 0 ] || rc=1
done
[ -n "$wm" ] && kill $wm
# One closing line for all test assemblies: "tests: N passed, N failed, N skipped".
awk -F'[:,]' '/(Passed|Failed)! +- Failed:/ { f += $2; p += $4; s += $6 }
    END { print "tests: " p+0 " passed, " f+0 " failed, " s+0 " skipped" }' "$log"
rm -f "$log"
exit $rc
