#!/usr/bin/env bash
# Starts the built web portal at http://127.0.0.1:PORT/: fastcgi-mono-server4 runs the site
# behind nginx, both on 127.0.0.1. Stopping this script (Ctrl+C, SIGTERM) stops both, and so
# does either of them ending. Usage: start.sh PORT
set -euo pipefail
port="${1:?usage: $0 PORT}"
site="$(cd "$(dirname "$0")/UI" && pwd)"
if [ ! -f "$site/bin/LANDETRO.FaxMaker.Portal.UI.dll" ]; then
    echo "The site is not built: dotnet build $site" >&2
    exit 1
fi
fcgi_port="$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')"
run="$(mktemp -d)"
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    client_max_body_size 50m;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$fcgi_port;
        }
    }
}
CONF
pids=()
stop() {
    trap - EXIT INT TERM
    kill "${pids[@]}" 2>/dev/null || true
    wait || true
    rm -rf "$run"
}
trap stop EXIT INT TERM
fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:"$fcgi_port" &
pids+=($!)
nginx -e stderr -p "$run" -c "$run/nginx.conf" &
pids+=($!)
echo "Web portal: http://127.0.0.1:$port/"
wait -n
