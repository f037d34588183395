#!/usr/bin/env bash
# Installs the Debian packages that are missing, builds, and starts the service on 127.0.0.1: PostgreSQL
# with the schema loaded, an SMTP server that prints the mail it gets to $run/smtp.log, and
# fastcgi-mono-server4 behind nginx. Prints the service's URL. Run as root: bash start.sh
set -e
cd "$(dirname "$0")"
web=$PWD/src/OrderShipmentNotification run=/tmp/order-shipment-notification
url=http://127.0.0.1:8080/OrderShipmentNotification.svc
missing=$(for p in postgresql-15 mono-complete mono-fastcgi-server4 nginx-light; do dpkg -s $p >/dev/null 2>&1 || echo $p; done)
[ -z "$missing" ] || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null; }
dotnet build "$web" -nologo -v q
mkdir -p $run
pg=/usr/lib/postgresql/15/bin db="-h 127.0.0.1 -p 55432 -U postgres"
[ -d $run/pg ] || { install -d -o postgres $run/pg; runuser -u postgres -- $pg/initdb -D $run/pg -A trust -U postgres >/dev/null; }
runuser -u postgres -- $pg/pg_ctl -D $run/pg status >/dev/null ||
  runuser -u postgres -- $pg/pg_ctl -D $run/pg -l $run/pg/server.log -o "-h 127.0.0.1 -p 55432 -k $run/pg" -w start >/dev/null
psql $db -Atc "SELECT 1 FROM pg_database WHERE datname = 'promostandards'" | grep -q 1 || createdb $db promostandards
PGOPTIONS=--client-min-messages=warning psql $db -d promostandards -q -f $web/App_Data/schema.sql
[ ! -f $run/nginx.pid ] || nginx -c $run/nginx.conf -s stop 2>/dev/null || true
pkill -f "smtpd -n -c DebuggingServer 127.0.0.1:2525" || true
setsid python3 -u -W ignore -m smtpd -n -c DebuggingServer 127.0.0.1:2525 >$run/smtp.log 2>&1 &
pkill -f "fastcgi-mono-server4.exe .*/socket=tcp:127.0.0.1:9000" && sleep 1 || true
LANG=en_US.UTF-8 setsid fastcgi-mono-server4 /applications=/:$web /socket=tcp:127.0.0.1:9000 >$run/mono.log 2>&1 &
cat >$run/nginx.conf <<EON
pid $run/nginx.pid; error_log $run/nginx.log;
events {}
http { access_log off; client_body_temp_path $run/body; fastcgi_temp_path $run/fastcgi;
  server { listen 127.0.0.1:8080; root $web;
    location / { include /etc/nginx/fastcgi_params; fastcgi_pass 127.0.0.1:9000; fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } } }
EON
nginx -c $run/nginx.conf
for i in $(seq 60); do curl -sf -o /dev/null "$url?wsdl" && break; sleep 1; done
echo "$url"
