#!/usr/bin/env bash
# Builds the stand-ins for the Windows loader and the APS driver into the folder given, beside
# ThinkAPSAddin.dll, with the config that sends the add-in's kernel32.dll calls to the loader.
set -euo pipefail
here=$(dirname "$0")
out=$1
gcc -shared -fPIC -o "$out/libkernel32.so" "$here/kernel32.c" -ldl
# Under Mono the System folder is "", so the add-in looks for a file named \Sensor64.dll.
gcc -shared -fPIC -o "$out/\\Sensor64.dll" "$here/sensor.c"
cp "$here/ThinkAPSAddin.dll.config" "$out/"
