#!/usr/bin/env bash
# Stand-in for the product's Oracle database: MariaDB in its Oracle mode.
# Installs MariaDB when missing, starts it on 127.0.0.1 with its own data folder,
# and creates the databases BFPUB10 (the main one) and BFCOMPANY2 (a company's own
# database) when missing (all of them anew with DB_RESET=1), each loaded with
# db/schema.sql and the functions MariaDB lacks.
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
port=${DB_PORT:-33061}
data=${DB_DATA:-$root/.run/db}
sock=$data/mysqld.sock
if ! command -v mariadbd >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
sql() { mariadb --socket="$sock" -uroot "$@"; }
if ! mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1; then
  if [ ! -d "$data/mysql" ]; then
    mkdir -p "$data"
    mariadb-install-db --user=root --datadir="$data" --auth-root-authentication-method=normal >/dev/null
  fi
  nohup mariadbd --user=root --datadir="$data" --socket="$sock" --pid-file="$data/mysqld.pid" \
    --port="$port" --bind-address=127.0.0.1 --skip-name-resolve --character-set-server=utf8mb4 \
    --sql-mode=ORACLE --lower-case-table-names=1 >"$data/server.log" 2>&1 &
  for i in $(seq 60); do mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
fi
sql -e "CREATE USER IF NOT EXISTS 'bf'@'%' IDENTIFIED BY 'bf'; GRANT ALL ON *.* TO 'bf'@'%';"
for name in BFPUB10 BFCOMPANY2; do
  [ "${DB_RESET:-0}" = 1 ] && sql -e "DROP DATABASE IF EXISTS $name;"
  [ -n "$(sql -N -e "SHOW DATABASES LIKE '$name'")" ] && continue
  sql -e "CREATE DATABASE $name CHARACTER SET utf8mb4;"
  sql "$name" < "$root/db/schema.sql"
  sql "$name" < "$here/functions.sql"
done
echo "database stand-in on 127.0.0.1:$port"
