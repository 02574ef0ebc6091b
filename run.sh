#!/usr/bin/env bash
# Conflict 3049: "./run.sh" builds and starts the game; "./run.sh test" builds it and runs its tests.
# Raylib-cs ships libraylib for linux-x64 only: on x86-64 the build runs natively, on Arm under qemu-user.
# With no display it runs under Xvfb; with no sound card, on the null ALSA device of stubs/asound.conf.
set -euo pipefail
cd "$(dirname "$0")"
arch=$(uname -m)
libs="libgl1 libgl1-mesa-dri libx11-6 libxrandr2 libxinerama1 libxcursor1 libxi6 libxext6 libasound2 libssl3"
tools="xvfb xauth"
if [ "$arch" != x86_64 ]; then
  libs=$(for l in libc6 libstdc++6 libgcc-s1 zlib1g $libs; do printf '%s:amd64 ' "$l"; done)
  tools="$tools qemu-user"
fi
if ! dpkg -s $libs $tools > /dev/null 2>&1; then
  [ "$arch" = x86_64 ] || dpkg --add-architecture amd64
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q $libs $tools
fi

if [ "${1:-}" = test ]; then
  project=tests/game3d.Tests.csproj exe=game3d.Tests out=out/tests args=-verbose # names each test as it starts and ends
else
  project=src/game3d.csproj exe=conflict3049 out=out/game args=
fi
dotnet publish "$project" -c Release -r linux-x64 --self-contained -o "$out"

run=("$PWD/$out/$exe")
if [ "$arch" != x86_64 ]; then
  # Mesa's software renderer draws on the main thread: one fewer thread for qemu-user to run
  export DOTNET_EnableWriteXorExecute=0 LP_NUM_THREADS=0
  run=(qemu-x86_64 -L / "${run[@]}")
fi
[ -n "${DISPLAY:-}" ] || run=(xvfb-run -a -s "-screen 0 1280x720x24" "${run[@]}")
[ -e /proc/asound/card0 ] || export ALSA_CONFIG_PATH="$PWD/stubs/asound.conf"
cd "$out"
"${run[@]}" $args
