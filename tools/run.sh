#!/bin/bash
# Starts the game: the casino server stand-in (stubs/CasinoServer, http://localhost:5080/, its
# users file in out/) in the background, then the launcher in the foreground.
# ALSOFT_DRIVERS defaults to null (silent, no sound card needed); set it to "" to hear the game.
cd "$(dirname "$0")/.." || exit 1
export ALSOFT_DRIVERS=${ALSOFT_DRIVERS-null}
if [ -f stubs/CasinoServer/CasinoServer.csproj ]; then
    dotnet build -v q stubs/CasinoServer/CasinoServer.csproj >/dev/null || exit 1
    mkdir -p out
    (cd out && exec dotnet ../stubs/CasinoServer/bin/Debug/net10.0/CasinoServer.dll "$(head -n1 ../src/Content/CasinoServer.txt)" casino-users.json) & server=$!
    trap 'kill $server' EXIT
fi
dotnet run --project stubs/Launcher/Launcher.csproj
