#!/usr/bin/env bash
# Starts or stops the stand-in print server (stubs/PrintServer) on localhost ports 80 and 443.
#   stubs/printserver.sh start [data.json]   (default: stubs/PrintServer/sample-data.json)
#   stubs/printserver.sh stop
# Start makes a throwaway certificate for localhost when there is none and has Mono trust it.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="$here/PrintServer"
pidfile="$dir/server.pid"

stop() {
    if [ -f "$pidfile" ]; then
        kill "$(cat "$pidfile")" 2>/dev/null || true
        rm -f "$pidfile"
    fi
}

case "${1:-}" in
start)
    data="$(realpath "${2:-$dir/sample-data.json}")"
    certdir="$(dirname "$data")"
    stop
    if [ ! -f "$certdir/cert.pem" ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=localhost" \
            -addext "subjectAltName=DNS:localhost" -keyout "$certdir/key.pem" -out "$certdir/cert.pem" 2>/dev/null
    fi
    # Mono's TLS store keeps one certificate per subject hash: drop an older one for localhost first.
    rm -f "$HOME/.config/.mono/new-certs/Trust/$(openssl x509 -noout -subject_hash -in "$certdir/cert.pem").0"
    cert-sync --user "$certdir/cert.pem" >/dev/null
    dotnet build "$dir/PrintServer.csproj" -c Release -o "$dir/bin/out" -v q -nologo >/dev/null
    nohup dotnet "$dir/bin/out/PrintServer.dll" "$data" >"$dir/server.log" 2>&1 &
    echo $! >"$pidfile"
    for _ in $(seq 60); do
        (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null && exit 0
        sleep 0.5
    done
    cat "$dir/server.log"
    echo "stand-in print server did not start" >&2
    exit 1
    ;;
stop)
    stop
    ;;
*)
    echo "usage: $0 start [data.json] | stop" >&2
    exit 2
    ;;
esac
