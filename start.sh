#!/usr/bin/env bash
# Собирает лаунчер и заглушку сервера лаунчера, запускает заглушку на 127.0.0.1:1100, направляет на нее
# настройку адреса лаунчера и запускает лаунчер (под Xvfb, если нет экрана). IgProject/ появится в текущей папке.
set -eu
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/stubs/LauncherServer" -nologo -v q
dotnet build "$root/src" -nologo -v q
mono "$root/stubs/LauncherServer/bin/Debug/net48/LauncherServer.exe" &
server=$!
trap 'kill $server' EXIT
sed -i 's|<value>203\.0\.113\.10</value>|<value>127.0.0.1</value>|' "$root/src/bin/Debug/net48/Launcher.exe.config"
if [ -n "${DISPLAY:-}" ]; then
  mono "$root/src/bin/Debug/net48/Launcher.exe"
else
  xvfb-run -a mono "$root/src/bin/Debug/net48/Launcher.exe"
fi
