#!/usr/bin/env bash
# Программа проверки расчётов (006) на этой машине: собирает её, запускает MariaDB (db/mariadb.sh), если та не
# запущена, загружает db/, если базы dbo ещё нет, и запускает программу под mono с данными аргументами:
#   run/console.sh              проверка за сегодня
#   run/console.sh month        за последние 16 дней
#   run/console.sh 2014-09-17   за дату
# Журнал - на консоль и в /tmp/dashboard-console/console.log, письма - .eml в /tmp/dashboard-console/mail.
# MariaDB остаётся запущенной (db/mariadb.sh stop).
set -euo pipefail

root="$(cd "$(dirname "$0")/.." && pwd)"
project="$root/006_DashboardValidateCalculation"

if ! dotnet build -nologo -v q "$project/Dashboard.ValidateCalculation.csproj" > /tmp/dashboard-console-build.log 2>&1; then
    tail -n 30 /tmp/dashboard-console-build.log >&2
    exit 1
fi

bash "$root/db/mariadb.sh" start
if ! mariadb -h127.0.0.1 -P"${MARIADB_PORT:-3306}" -udashboard -pdashboard dbo -e 'select 1' >/dev/null 2>&1; then
    bash "$root/db/mariadb.sh" load
fi

mkdir -p /tmp/dashboard-console/mail
exec mono "$project/bin/Debug/net48/Dashboard.ValidateCalculation.exe" "$@"
