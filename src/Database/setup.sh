#!/usr/bin/env bash
# Installs MariaDB when it is missing, starts it, creates the CommerceFulfillment database and the
# plug-in's user (see src/App.config), and loads the schema and the sample point bank. Run as root.
set -euo pipefail
cd "$(dirname "$0")/../.."

if ! command -v mariadbd >/dev/null; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    nohup mysqld_safe >/dev/null 2>&1 &
    for _ in $(seq 60); do
        mariadb-admin ping --silent >/dev/null 2>&1 && break
        sleep 1
    done
fi

mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS CommerceFulfillment;
CREATE USER IF NOT EXISTS 'diypointbank'@'localhost' IDENTIFIED BY 'Tuspe+aOg75gBXWU';
CREATE USER IF NOT EXISTS 'diypointbank'@'127.0.0.1' IDENTIFIED BY 'Tuspe+aOg75gBXWU';
GRANT ALL ON CommerceFulfillment.* TO 'diypointbank'@'localhost', 'diypointbank'@'127.0.0.1';
SQL
mariadb CommerceFulfillment < src/Database/CommerceFulfillment.sql
mariadb CommerceFulfillment < stubs/PointBankServer/SamplePointBank.sql
echo "CommerceFulfillment is ready"
