#!/usr/bin/env bash
# Installs PostgreSQL when missing, starts it, and loads a fresh database from db/schema.sql.
# The connection string the tests and the example use: DATAACCESS_CONNECTION (a localhost default).
set -euo pipefail
cd "$(dirname "$0")"
DB=dataaccess
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
cluster=$(pg_lsclusters -h | head -n 1)
set -- $cluster
pg_ctlcluster "$1" "$2" start >/dev/null 2>&1 || true
psql_su() { su postgres -c "psql -v ON_ERROR_STOP=1 -q $*"; }
psql_su "-c \"DO \\\$\\\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'dal') THEN CREATE ROLE dal LOGIN PASSWORD 'dal'; END IF; END\\\$\\\$\""
psql_su "-c 'DROP DATABASE IF EXISTS $DB WITH (FORCE)'" 
psql_su "-c 'CREATE DATABASE $DB OWNER dal'"
PGPASSWORD=dal psql -v ON_ERROR_STOP=1 -q -h localhost -U dal -d $DB -f schema.sql
