#!/usr/bin/env bash
# Builds Back end, starts the services it runs on and stops them again, all on 127.0.0.1.
#   bash run.sh test     installs, builds, starts every service and runs all tests
#   bash run.sh start    starts the HttpConnector stand-in and the SMTP server, then the feeder
#   bash run.sh example  serves the AlbezaTools web example until Ctrl-C
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$ROOT/.run
WEB_PORT=8080
FASTCGI_PORT=9000
MYSQL_PORT=3307
TDS_PORT=14330
PIDS=""

export HTTPCONNECTOR_DATA=$RUN/httpconnector
export MAIL_DIR=$RUN/mail
export FEEDER_SERVER=http://127.0.0.1:$WEB_PORT/httpconnector/httpconnector01.asmx
export EXAMPLE_URL=http://127.0.0.1:$WEB_PORT/example/Default.aspx
export MYSQL_CS="Server=127.0.0.1;Port=$MYSQL_PORT;Database=albeza;Uid=albeza;Pwd=albeza-pw;SslMode=None"
export ODBC_CS="Driver={MariaDB Unicode};Server=127.0.0.1;Port=$MYSQL_PORT;Database=albeza;Uid=albeza;Pwd=albeza-pw"
export SQLSERVER_CS="Data Source=127.0.0.1,$TDS_PORT;Initial Catalog=albeza;User ID=albeza;Password=albeza-pw"

install() {
	local need=""
	for package in mono-complete mono-fastcgi-server4 nginx-light python3-aiosmtpd mariadb-server unixodbc odbc-mariadb; do
		dpkg -s "$package" >/dev/null 2>&1 || need="$need $package"
	done
	if [ -n "$need" ]; then
		apt-get update -qq
		DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
	fi
}

build() {
	dotnet build "$ROOT/BackEnd.slnx" -nologo -v q -clp:ErrorsOnly
	mkdir -p "$ROOT/AlbezaTools/example/bin"
	cp "$ROOT/AlbezaTools/bin/Debug/net48/AlbezaTools.dll" "$ROOT/AlbezaTools/example/bin/"
}

# Runs a command in the background and keeps its id, so stop ends only what was started here.
background() {
	local name=$1; shift
	"$@" >"$RUN/$name.log" 2>&1 &
	PIDS="$PIDS $!"
}

stop() {
	for pid in $PIDS; do
		kill "$pid" 2>/dev/null || true
	done
	for pid in $PIDS; do
		wait "$pid" 2>/dev/null || true
	done
}

wait_for_port() {
	for i in $(seq 1 60); do
		(exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
		sleep 1
	done
	echo "Nothing listens on 127.0.0.1:$1; see $RUN/*.log" >&2
	return 1
}

# nginx hands every request to mono's FastCGI server, which hosts the HttpConnector stand-in
# and the AlbezaTools web example.
start_web() {
	mkdir -p "$RUN/nginx" "$HTTPCONNECTOR_DATA"
	cat >"$RUN/nginx.conf" <<-EOF
	daemon off;
	pid $RUN/nginx/nginx.pid;
	error_log $RUN/nginx/error.log;
	events {}
	http {
		access_log off;
		client_body_temp_path $RUN/nginx;
		fastcgi_temp_path $RUN/nginx;
		proxy_temp_path $RUN/nginx;
		uwsgi_temp_path $RUN/nginx;
		scgi_temp_path $RUN/nginx;
		client_max_body_size 64m;
		server {
			listen 127.0.0.1:$WEB_PORT;
			location / {
				include /etc/nginx/fastcgi_params;
				fastcgi_param PATH_INFO "";
				fastcgi_param SCRIPT_FILENAME \$fastcgi_script_name;
				fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
			}
		}
	}
	EOF
	background fastcgi fastcgi-mono-server4 --socket=tcp:127.0.0.1:$FASTCGI_PORT \
		--applications=/httpconnector:"$ROOT/stubs/HttpConnector",/example:"$ROOT/AlbezaTools/example"
	background nginx nginx -c "$RUN/nginx.conf" -p "$RUN/nginx"
	wait_for_port $FASTCGI_PORT
	wait_for_port $WEB_PORT
}

start_smtp() {
	mkdir -p "$MAIL_DIR/tmp" "$MAIL_DIR/new" "$MAIL_DIR/cur"
	background smtp /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$MAIL_DIR"
	wait_for_port 25
}

start_mariadb() {
	rm -rf "$RUN/mysql"
	mkdir -p "$RUN/mysql"
	mariadb-install-db --user=root --datadir="$RUN/mysql/data" --auth-root-authentication-method=socket >"$RUN/mysql-install.log" 2>&1
	background mariadb mariadbd --user=root --datadir="$RUN/mysql/data" --socket="$RUN/mysql/mysql.sock" \
		--pid-file="$RUN/mysql/mysql.pid" --bind-address=127.0.0.1 --port=$MYSQL_PORT --skip-log-bin
	wait_for_port $MYSQL_PORT
	mariadb --socket="$RUN/mysql/mysql.sock" -e "CREATE DATABASE albeza;
		CREATE USER 'albeza'@'127.0.0.1' IDENTIFIED BY 'albeza-pw';
		CREATE USER 'albeza'@'localhost' IDENTIFIED BY 'albeza-pw';
		GRANT ALL ON albeza.* TO 'albeza'@'127.0.0.1';
		GRANT ALL ON albeza.* TO 'albeza'@'localhost';"
}

start_tds() {
	background sqlserver /usr/bin/python3 "$ROOT/stubs/sqlserver/tds_server.py" 127.0.0.1 $TDS_PORT "$RUN/sqlserver.db"
	wait_for_port $TDS_PORT
}

run_tests() {
	local packages xunit
	packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
	xunit=$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
	local status=0
	mono "$xunit" "$ROOT/tests/bin/Debug/net48/BackEnd.Tests.dll" -parallel none -noshadow -noappdomain 2>&1 | tee "$RUN/tests.log" || status=$?
	local total failed errors
	total=$(sed -n 's/.*Total: \([0-9]*\).*/\1/p' "$RUN/tests.log" | tail -1)
	failed=$(sed -n 's/.*Failed: \([0-9]*\).*/\1/p' "$RUN/tests.log" | tail -1)
	errors=$(sed -n 's/.*Errors: \([0-9]*\).*/\1/p' "$RUN/tests.log" | tail -1)
	[ -n "$total" ] || { echo "0 passed, 1 failed"; return 1; }
	echo "$((total - failed)) passed, $((failed + errors)) failed"
	return $status
}

mkdir -p "$RUN"
trap stop EXIT
case "${1:-}" in
	test)
		install
		build
		rm -rf "$HTTPCONNECTOR_DATA" "$MAIL_DIR"
		start_web
		start_smtp
		start_mariadb
		start_tds
		run_tests
		;;
	start)
		install
		build
		start_web
		start_smtp
		# One client with a file waiting on the server and a file to send from the feeder.
		stamp=$(date +%Y%m%d%H%M%S)
		program=$ROOT/FeederClientConsole/bin/Debug/net48
		mkdir -p "$HTTPCONNECTOR_DATA/ACME/waiting" "$program/feeder/ACME/export"
		echo "UNH+1+ORDERS:D:96A:UN'" >"$HTTPCONNECTOR_DATA/ACME/waiting/order-$stamp.edi"
		echo "UNH+1+INVOIC:D:96A:UN'" >"$program/feeder/ACME/export/invoice-$stamp.edi"
		(cd "$program" && mono Albeza_Belvano_Client.exe)
		echo "Server side: $HTTPCONNECTOR_DATA; mail: $MAIL_DIR"
		;;
	example)
		install
		build
		start_web
		echo "Serving $EXAMPLE_URL (user jdoe); Ctrl-C stops it."
		wait
		;;
	*)
		echo "usage: bash run.sh test|start|example" >&2
		exit 2
		;;
esac
