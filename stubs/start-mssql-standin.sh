#!/usr/bin/env bash
# Starts SQL Server's stand-in: MariaDB on 127.0.0.1:3306 (reached through MySqlConnector), with the database and user that the tests and the example use.
# SQL Server, Access, Oracle and Db2 can't be had here. Running it twice is harmless.
set -e
if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    mariadbd-safe --bind-address=127.0.0.1 --port=3306 >/dev/null 2>&1 &
    for i in $(seq 1 60); do
        mariadb-admin ping >/dev/null 2>&1 && break
        sleep 1
    done
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS ormap;
CREATE USER IF NOT EXISTS 'ormap'@'%' IDENTIFIED BY 'ormap';
GRANT ALL ON ormap.* TO 'ormap'@'%';"
