#!/usr/bin/env bash
# Builds the site, then starts MariaDB, fastcgi-mono-server4 and nginx on 127.0.0.1 and serves src/
# at http://127.0.0.1:$WEB_PORT/. Running it again while all is up does no harm.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$ROOT/.run                 # database files, logs and pid files (ignored by git)

WEB_PORT=8080
FASTCGI_PORT=9000
# Keep the DB_* settings in step with the connection string in src/web.config.
DB_PORT=3307
DB_NAME=grademaster
DB_USER=grademaster
DB_PASSWORD=grademaster

mkdir -p "$RUN"
alive() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }
sql() { mariadb --no-defaults --socket="$RUN/mariadb.sock" -uroot "$@"; }

# The build: MySqlConnector and the AjaxControlToolkit stand-in into src/Bin.
dotnet build "$ROOT/build/Bin.csproj" -nologo -v q

# The database.
if ! alive "$RUN/mariadb.pid"; then
  if [ ! -d "$RUN/db/mysql" ]; then
    mariadb-install-db --no-defaults --user=root --datadir="$RUN/db" --auth-root-authentication-method=socket > "$RUN/mariadb-install.log"
  fi
  mariadbd --no-defaults --user=root --datadir="$RUN/db" --bind-address=127.0.0.1 --port=$DB_PORT \
    --socket="$RUN/mariadb.sock" --pid-file="$RUN/mariadb.pid" --log-error="$RUN/mariadb.log" &
  for _ in $(seq 60); do sql -e 'SELECT 1' > /dev/null 2>&1 && break; sleep 1; done
fi
if [ -z "$(sql -N -e "SHOW DATABASES LIKE '$DB_NAME'")" ]; then
  sql -e "CREATE DATABASE $DB_NAME;
    CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
    CREATE USER IF NOT EXISTS '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASSWORD';
    GRANT ALL ON $DB_NAME.* TO '$DB_USER'@'localhost';
    GRANT ALL ON $DB_NAME.* TO '$DB_USER'@'127.0.0.1';"
  sql "$DB_NAME" < "$ROOT/db/schema.sql" || { sql -e "DROP DATABASE $DB_NAME"; exit 1; }
fi

# The ASP.NET host.
if ! alive "$RUN/fastcgi.pid"; then
  fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:$FASTCGI_PORT \
    /logfile="$RUN/fastcgi.log" > "$RUN/fastcgi.out" 2>&1 &
  echo $! > "$RUN/fastcgi.pid"
fi

# The web server.
if ! alive "$RUN/nginx.pid"; then
  mkdir -p "$RUN/nginx"
  cat > "$RUN/nginx.conf" <<EOF
user root;
daemon on;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/nginx;
  proxy_temp_path $RUN/nginx;
  fastcgi_temp_path $RUN/nginx;
  uwsgi_temp_path $RUN/nginx;
  scgi_temp_path $RUN/nginx;
  server {
    listen 127.0.0.1:$WEB_PORT;
    root $ROOT/src;
    location / {
      index frmLogin.aspx;
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
EOF
  nginx -c "$RUN/nginx.conf" -e "$RUN/nginx-error.log"
fi

# The first request compiles the site.
for _ in $(seq 120); do
  curl -s -o /dev/null -f "http://127.0.0.1:$WEB_PORT/frmLogin.aspx" && break
  sleep 1
done
echo "The grade master runs at http://127.0.0.1:$WEB_PORT/frmLogin.aspx"
