#!/usr/bin/env bash
# Builds the web application, lays it out in run/web (markup, web.config, bin/ with every assembly
# and plug-in) and serves it on 127.0.0.1:PORT (default 8081), at / and at /ScrumForTeamSystem/, with nginx in front of
# fastcgi-mono-server4; the SharePoint pages of Fendetra.TeamSystem.Scrum.Sharepoint are served as SharePoint serves them, in the
# _layouts of any site, on 127.0.0.1:PORT+1, against the team server stand-in's state in run/tfs (the sample state
# when there is none yet). The action log is run/EventHandler.log. Stops with Ctrl-C. RUN_DIR
# puts run/ elsewhere.
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
port="${1:-8081}"
fcgi_port=$((port + 1000))
sp_port=$((port + 1))
sp_fcgi_port=$((port + 1001))
run="${RUN_DIR:-$root/run}"
web="$run/web"
sharepoint="$run/sharepoint"
mkdir -p "$run/tfs" "$run/nginx"
if [ ! -f "$run/tfs/localhost.xml" ]; then
  # The sample state, giving the account the web application runs as (MACHINE\user) project-level
  # read and write permission on the sample project.
  token='$PROJECT:vstfs:///Classification/TeamProject/6f1c2a8e-0b43-4d6f-9a55-0c7e1d2b3a01'
  sed "s|<Identities>|<Identities>\n    <Identity account=\"$(hostname)\\\\$(id -un)\" sid=\"S-1-5-21-1000\"><Permission token=\"$token\" action=\"GENERIC_READ\" /><Permission token=\"$token\" action=\"GENERIC_WRITE\" /></Identity>|" \
    "$root/stubs/TeamFoundation/sample/localhost.xml" > "$run/tfs/localhost.xml"
fi
rm -rf "$web" "$sharepoint"
dotnet build "$root/Fendetra.TeamSystem.SubscribedEventHandler.WebService" -o "$web/bin" -nologo -v q
cp -r "$root/Fendetra.TeamSystem.SubscribedEventHandler.WebService/web/." "$web/"
dotnet build "$root/Fendetra.TeamSystem.Scrum.Sharepoint" -o "$sharepoint/bin" -nologo -v q
mkdir -p "$sharepoint/_layouts"
cp "$root/Fendetra.TeamSystem.Scrum.Sharepoint/layouts/"* "$sharepoint/_layouts/"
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
    # The same application also under /ScrumForTeamSystem/, the address the list manager redirect builds.
    location ~ ^(/ScrumForTeamSystem)?(/.*)\$ {
      fastcgi_pass 127.0.0.1:$fcgi_port;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_NAME \$2;
      fastcgi_param SCRIPT_FILENAME \$document_root\$2;
    }
  }
  server {
    listen 127.0.0.1:$sp_port;
    root $sharepoint;
    # Every site's /_layouts/ is the one folder _layouts; the page still sees the path asked for.
    location ~ /_layouts/(.*)\$ {
      fastcgi_pass 127.0.0.1:$sp_fcgi_port;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_NAME /_layouts/\$1;
      fastcgi_param SCRIPT_FILENAME \$document_root/_layouts/\$1;
    }
  }
}
CONF
cd "$run"
export TFS_STANDIN_DIR="${TFS_STANDIN_DIR:-$run/tfs}" MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:$fcgi_port &
fcgi=$!
fastcgi-mono-server4 /applications=/:"$sharepoint" /socket=tcp:127.0.0.1:$sp_fcgi_port &
sp_fcgi=$!
nginx -c "$run/nginx/nginx.conf" &
nginx_pid=$!
trap 'kill $fcgi $sp_fcgi $nginx_pid 2>/dev/null' EXIT INT TERM
echo "Serving http://127.0.0.1:$port/ (team server state: $TFS_STANDIN_DIR)"
echo "SharePoint sites: http://127.0.0.1:$sp_port/<project>/_layouts/listmanagerredirect.aspx"
wait
