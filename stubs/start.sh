#!/usr/bin/env bash
# Starts the app as a user would, with the stand-ins: a sample user Library under HOME (made by
# sample-library.py when missing), the signature service and the sign-in service on this machine,
# and the browser stand-in first on PATH. Ctrl+C quits the app, then the stand-ins stop.
#   CSUA_HOME           the sample HOME (default /tmp/csua-home)
#   CSUA_SIGNIN_ARGS    more arguments for the sign-in stand-in, such as --deny
#   CSUA_SERVICE_ARGS   more arguments for the signature service, such as --TemplatesPath=DIR
# Arguments go to the app, such as --EventPort=PORT.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
export HOME=${CSUA_HOME:-/tmp/csua-home}
[ -d "$HOME/Library" ] || python3 "$root/stubs/sample-library.py" "$HOME"
certs=$HOME/.csua-signin-cert
service=$root/stubs/SignatureService/bin/Debug/net10.0
python3 "$root/stubs/SignIn/signin.py" --cert-dir "$certs" ${CSUA_SIGNIN_ARGS:-} &
signin_pid=$!
dotnet "$service/SignatureService.dll" --contentRoot "$service" ${CSUA_SERVICE_ARGS:-} &
service_pid=$!
trap 'kill $signin_pid $service_pid 2>/dev/null; wait 2>/dev/null' EXIT
for port in 8443 5080; do
  for _ in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done
done
export PATH="$root/stubs/SignIn:$PATH" SSL_CERT_DIR="$certs:${SSL_CERT_DIR:-/etc/ssl/certs}" DISPLAY=${DISPLAY:-:0}
unset SUDO_USER
dotnet "$root/Melmeto.Csua.Mac.UI/bin/Debug/net10.0/Melmeto.Csua.Mac.UI.dll" "$@" || true
