#!/usr/bin/env bash
# Веб-приложение на этой машине: MariaDB с db/, fastcgi-mono-server4 и nginx на 127.0.0.1.
#   run/web.sh start   собирает 003_Dashboard в её bin/, загружает db/ в новую базу, запускает приложение
#                      (bin/, Web.config, Views/ папки 003_Dashboard) и печатает URL
#   run/web.sh stop    останавливает fastcgi-mono-server4, nginx и MariaDB
# ADMIN_PASSWORD - пароль, который start ставит администратору admin (иначе начальный, admin).
# WEB_PORT (8080) — порт nginx, WEB_FASTCGI_PORT (WEB_PORT+1) — порт fastcgi-mono-server4,
# WEB_STATE (/tmp/dashboard-web) — папка pid-файлов, журналов и временных файлов обоих.
set -euo pipefail

root="$(cd "$(dirname "$0")/.." && pwd)"
port="${WEB_PORT:-8080}"
fcgi_port="${WEB_FASTCGI_PORT:-$((port + 1))}"
state="${WEB_STATE:-/tmp/dashboard-web}"

# Останавливает процесс из pid-файла: TERM, через 10 с KILL.
stop_pid()
{
    local file="$1" pid
    [ -f "$file" ] || return 0
    pid="$(cat "$file")"
    if kill -TERM "$pid" 2>/dev/null; then
        for _ in $(seq 50); do
            kill -0 "$pid" 2>/dev/null || break
            sleep 0.2
        done
        kill -KILL "$pid" 2>/dev/null || true
    fi
    rm -f "$file"
}

stop()
{
    stop_pid "$state/nginx.pid"
    stop_pid "$state/fastcgi.pid"
    bash "$root/db/mariadb.sh" stop
}

start()
{
    local app="$root/003_Dashboard"
    stop
    mkdir -p "$state/log" "$state/tmp"
    # Проект веб-приложения собирается в свою папку bin/ рядом с Web.config и Views/.
    if ! dotnet build -nologo -v q "$app/Dashboard.csproj" > "$state/log/build.log" 2>&1; then
        tail -n 30 "$state/log/build.log" >&2
        exit 1
    fi
    bash "$root/db/mariadb.sh" start
    bash "$root/db/mariadb.sh" load
    # Пароль администратора admin (начальный - admin, db/04_admin.sql) - из ADMIN_PASSWORD, если он задан.
    if [ -n "${ADMIN_PASSWORD:-}" ]; then
        local hash
        hash="$(csharp -r:"$app/bin/Microsoft.AspNet.Identity.dll" \
            -e 'print(new Microsoft.AspNet.Identity.PasswordHasher().HashPassword(System.Environment.GetEnvironmentVariable("ADMIN_PASSWORD")));')"
        mariadb -h127.0.0.1 -P"${MARIADB_PORT:-3306}" -udashboard -pdashboard dbo \
            -e "UPDATE AspNetUsers SET PasswordHash = '$hash' WHERE UserName = 'admin'"
    fi

    cat > "$state/nginx.conf" <<CONF
worker_processes 1;
pid $state/nginx.pid;
error_log $state/log/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $state/log/nginx-access.log;
    client_body_temp_path $state/tmp/body;
    fastcgi_temp_path $state/tmp/fastcgi;
    proxy_temp_path $state/tmp/proxy;
    scgi_temp_path $state/tmp/scgi;
    uwsgi_temp_path $state/tmp/uwsgi;
    server {
        listen 127.0.0.1:$port;
        root $app;
        client_max_body_size 0;
        location ~* ^/(bin|obj|App_Data)/ {
            return 404;
        }
        location / {
            fastcgi_read_timeout 300s;
            fastcgi_pass 127.0.0.1:$fcgi_port;
            # fastcgi_params с SCRIPT_FILENAME: без него fastcgi-mono-server4 отвечает 400 (path is null).
            include /etc/nginx/fastcgi.conf;
        }
    }
}
CONF

    # ASP.NET компилирует представления во временную папку: своя у этого запуска.
    : > "$state/log/fastcgi.log"
    TMPDIR="$state/tmp" setsid fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:"$fcgi_port" \
        /logfile="$state/log/fastcgi.log" /loglevels=Standard \
        > "$state/log/fastcgi.out" 2>&1 < /dev/null &
    echo $! > "$state/fastcgi.pid"
    if ! nginx -p "$state" -c "$state/nginx.conf" -e "$state/log/nginx-error.log"; then
        stop
        exit 1
    fi

    # Первый запрос запускает приложение и компилирует представления: ждём ответа приложения.
    local url="http://127.0.0.1:$port/" code=000
    for _ in $(seq 240); do
        if ! kill -0 "$(cat "$state/fastcgi.pid")" 2>/dev/null; then
            break
        fi
        code="$(curl -s -o /dev/null -w '%{http_code}' --max-time 60 "$url" || true)"
        case "$code" in
            000|502|503|504)
                # Приложение, которое не поднялось (например, ошибка в Web.config), пишет Error в журнал.
                grep -q "Error" "$state/log/fastcgi.log" && break
                sleep 1 ;;
            *) break ;;
        esac
    done
    case "$code" in
        [234]??) ;;
        *)
            echo "$url answered $code (logs: $state/log)" >&2
            stop
            exit 1 ;;
    esac
    echo "$url"
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: $0 start | stop" >&2; exit 2 ;;
esac
