#!/usr/bin/env bash
# Builds the web application, lays it out in run/web (markup, web.config, bin/ with every assembly
# and plug-in) and serves it on 127.0.0.1:PORT (default 8081) with nginx in front of
# fastcgi-mono-server4, against the team server stand-in's state in run/tfs (the sample state
# when there is none yet). The action log is run/EventHandler.log. Stops with Ctrl-C.
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
port="${1:-8081}"
fcgi_port=$((port + 1000))
run="$root/run"
web="$run/web"
mkdir -p "$run/tfs" "$run/nginx"
[ -f "$run/tfs/localhost.xml" ] || cp "$root/stubs/TeamFoundation/sample/localhost.xml" "$run/tfs/"
rm -rf "$web"
dotnet build "$root/012_SubscribedEventHandler" -o "$web/bin" -nologo -v q
cp -r "$root/012_SubscribedEventHandler/web/." "$web/"
cat > "$run/nginx/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $run/nginx/nginx.pid;
error_log $run/nginx/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run/nginx/body;
  fastcgi_temp_path $run/nginx/fastcgi;
  proxy_temp_path $run/nginx/proxy;
  uwsgi_temp_path $run/nginx/uwsgi;
  scgi_temp_path $run/nginx/scgi;
  server {
    listen 127.0.0.1:$port;
    root $web;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi_port;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
cd "$run"
export TFS_STANDIN_DIR="${TFS_STANDIN_DIR:-$run/tfs}" MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:$fcgi_port &
fcgi=$!
nginx -c "$run/nginx/nginx.conf" &
nginx_pid=$!
trap 'kill $fcgi $nginx_pid 2>/dev/null' EXIT INT TERM
echo "Serving http://127.0.0.1:$port/ (team server state: $TFS_STANDIN_DIR)"
wait
