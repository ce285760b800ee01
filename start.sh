#!/usr/bin/env bash
# Starts the site on 127.0.0.1: builds it, creates the sample reporting database if it is
# missing, runs fastcgi-mono-server4 for src/ behind nginx, and stops both on Ctrl-C.
# Usage: ./start.sh [PORT]   (default 8080; FastCGI listens on PORT + 1000)
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
site=$here/src
run=$here/.run/$port
mkdir -p "$run"

dotnet build "$site/PSWebReports.csproj" -nologo -v quiet
db=$site/App_Data/reporting.db
[ -f "$db" ] || cat "$site/App_Data/schema.sql" "$here/stubs/sample-data.sql" | sqlite3 "$db"

cat > "$run/nginx.conf" <<CONF
daemon off; pid $run/nginx.pid; error_log $run/nginx.err;
events {}
http { access_log off;
  server { listen 127.0.0.1:$port; root $site; index HomePage.aspx;
    location / { fastcgi_pass 127.0.0.1:$((port + 1000)); include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } } }
CONF

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1000)) > "$run/fastcgi.log" 2>&1 &
fastcgi=$!
nginx -c "$run/nginx.conf" &
server=$!
trap 'kill $fastcgi $server 2>/dev/null' EXIT
trap 'exit 0' INT TERM
echo "Dashboard: http://127.0.0.1:$port/HomePage.aspx (Ctrl-C stops it)"
wait
