#!/usr/bin/env bash
# MariaDB вместо SQL Server: свой каталог данных, 127.0.0.1, sql_mode=MSSQL, utf8mb4, база dbo.
#   db/mariadb.sh start  - запускает сервер (каталог создаётся при первом запуске)
#   db/mariadb.sh load   - создаёт базу dbo заново и загружает в неё db/*.sql
#   db/mariadb.sh stop   - останавливает сервер
# Каталог и порт: MARIADB_DIR (по умолчанию /tmp/dashboard-mariadb), MARIADB_PORT (3306).
# Приложение входит по TCP пользователем dashboard/dashboard (строки подключения в конфигах).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="${MARIADB_DIR:-/tmp/dashboard-mariadb}"
port="${MARIADB_PORT:-3306}"
sock="$dir/mysqld.sock"
client() { mariadb --protocol=socket --socket="$sock" -uroot "$@"; }

case "${1:-}" in
start)
    if client -e 'select 1' >/dev/null 2>&1; then exit 0; fi
    if [ ! -d "$dir/data/mysql" ]; then
        mkdir -p "$dir/data"
        mariadb-install-db --user=root --datadir="$dir/data" --auth-root-authentication-method=socket >"$dir/install.log" 2>&1
    fi
    # max-allowed-packet: файл задачи до MaxTaskFileSize (10 МБ) идёт в запросе экранированным, до двух байт на байт.
    mariadbd --user=root --datadir="$dir/data" --socket="$sock" --pid-file="$dir/mysqld.pid" \
        --bind-address=127.0.0.1 --port="$port" --sql-mode=MSSQL \
        --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci --max-allowed-packet=64M \
        --log-error="$dir/error.log" --skip-log-bin >/dev/null 2>&1 &
    for _ in $(seq 60); do
        client -e 'select 1' >/dev/null 2>&1 && break
        sleep 1
    done
    client -e "CREATE USER IF NOT EXISTS 'dashboard'@'127.0.0.1' IDENTIFIED BY 'dashboard';
        CREATE USER IF NOT EXISTS 'dashboard'@'localhost' IDENTIFIED BY 'dashboard';
        GRANT ALL ON dbo.* TO 'dashboard'@'127.0.0.1'; GRANT ALL ON dbo.* TO 'dashboard'@'localhost';"
    ;;
load)
    client -e 'DROP DATABASE IF EXISTS dbo; CREATE DATABASE dbo CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;'
    for f in "$here"/[0-9]*.sql; do
        client --default-character-set=utf8mb4 dbo <"$f"
    done
    ;;
stop)
    if [ -f "$dir/mysqld.pid" ]; then
        pid="$(cat "$dir/mysqld.pid")"
        kill "$pid" 2>/dev/null || true
        while kill -0 "$pid" 2>/dev/null; do sleep 1; done
    fi
    ;;
*)
    echo "usage: $0 start|load|stop" >&2
    exit 2
    ;;
esac
