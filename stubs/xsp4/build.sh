#!/usr/bin/env bash
# Builds stubs/xsp4/bin/xsp4.exe: Debian's xsp4.exe with its Mono.Security.Protocol.Tls
# references pointed at the stand-in in Tls.cs (see there), so that it starts under Mono 6.8.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
mcs -nologo -target:library -out:bin/XspTls.dll Tls.cs
mcs -nologo -out:bin/Retarget.exe -r:/usr/lib/mono/gac/Mono.Cecil/0.11.0.0__0738eb9f132ed756/Mono.Cecil.dll Retarget.cs
mono bin/Retarget.exe /usr/lib/mono/4.5/xsp4.exe bin/xsp4.exe
