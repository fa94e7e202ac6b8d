#!/usr/bin/env bash
# Builds RemoveApp, then runs it under Mono as a user would, in a temporary folder.
cd "$(dirname "$0")" && dotnet build -nologo -v q || exit 1
exe=$PWD/bin/Debug/net48/RemoveApp.exe
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
export MONO_IOMAP=all WINDOWSAPPS=$tmp/apps
notes=Contoso.Notes_1.0.0.0_x64__8wekyb3d8bbwe
mail=Contoso.Mail_2.0.0.0_x64__8wekyb3d8bbwe
meta=$tmp/app/microsoft.system.package.metadata
passed=0 failed=0

# Installs two packages and lays out an app folder whose manifest names package $1.
setup() {
    rm -rf "$tmp/apps" "$tmp/app"
    mkdir -p "$WINDOWSAPPS/$notes" "$WINDOWSAPPS/$mail" "$meta/sub"
    echo data > "$meta/sub/file" && chmod a-w "$meta/sub/file"
    echo "<Package xmlns=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10\"><Identity Name=\"$1\" Version=\"1.0.0.0\"/></Package>" > "$tmp/app/AppxManifest.xml"
}

# Runs RemoveApp in the app folder with the given arguments.
run() {
    out=$(cd "$tmp/app" && mono "$exe" "$@" 2>"$tmp/err"); code=$?
}

check() {
    if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1 (exit $code, printed '$out')"; fi
}

setup Contoso.Notes
run AppxManifest.xml
check "removes the manifest's package and the metadata folder" '[ "$out" = Completed ] && [ $code = 0 ] && [ ! -e "$WINDOWSAPPS/$notes" ] && [ -d "$WINDOWSAPPS/$mail" ] && [ ! -e "$meta" ]'

setup Contoso.Paint
run AppxManifest.xml
check "fails when the package is not installed" '[ $code = 255 ] && grep -q "is package installed?" "$tmp/err" && [ -d "$WINDOWSAPPS/$notes" ] && [ -d "$WINDOWSAPPS/$mail" ] && [ -f "$meta/sub/file" ]'

setup Contoso.Notes
run
check "does nothing without an argument" '[ $code = 0 ] && [ -z "$out" ] && [ -d "$WINDOWSAPPS/$notes" ] && [ -d "$WINDOWSAPPS/$mail" ] && [ -f "$meta/sub/file" ]'

echo "$passed passed, $failed failed"
[ $failed = 0 ]
