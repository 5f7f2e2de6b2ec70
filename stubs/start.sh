#!/usr/bin/env bash
# Starts the stand-in for SQL Server (this project's tests and runs): PostgreSQL with the four catalogs and the
# TDS stand-in on port 14330. Usage: stubs/start.sh [reset]   (reset: load the catalogs fresh)
set -euo pipefail
cd "$(dirname "$0")"
Port=14330
Catalogs=(DiversityCollection_IxreZaTest DiversityCollection_IxreZa DiversityReferences_IxreZa TaxonNames_Plants)
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

Psql() {
    (cd / && runuser -u postgres -- psql -X -q -v ON_ERROR_STOP=1 "$@")
}

Answers() {
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

# 1. PostgreSQL: start the newest cluster when nothing answers on 5432.
if ! Answers 5432; then
    Version=$(ls /usr/lib/postgresql | sort -n | tail -1)
    [ -d "/etc/postgresql/$Version/main" ] || pg_createcluster "$Version" main
    pg_ctlcluster "$Version" main start || true
    for _ in $(seq 60); do Answers 5432 && break; sleep 0.5; done
    Answers 5432 || { echo "PostgreSQL does not answer on port 5432" >&2; exit 1; }
fi

# 2. reset: drop the catalogs (and their connections) so they are loaded fresh.
if [ "${1:-}" = reset ]; then
    for Catalog in "${Catalogs[@]}"; do
        Psql -d postgres -c "DROP DATABASE IF EXISTS \"$Catalog\" WITH (FORCE)"
    done
fi

# 3. Logins, then each missing catalog.
Psql -d postgres < sql/logins.sql
Load() {
    local Catalog=$1 File
    shift
    [ -z "$(Psql -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$Catalog'")" ] || return 0
    Psql -d postgres -c "CREATE DATABASE \"$Catalog\""
    for File in compat.sql "$@"; do
        if ! Psql -d "$Catalog" < "sql/$File"; then
            echo "Loading sql/$File into $Catalog failed" >&2
            Psql -d postgres -c "DROP DATABASE \"$Catalog\" WITH (FORCE)"
            exit 1
        fi
    done
}
Load DiversityCollection_IxreZaTest collection.sql collection_test_data.sql
Load DiversityCollection_IxreZa collection.sql collection_data.sql
Load DiversityReferences_IxreZa references.sql
Load TaxonNames_Plants taxonnames.sql

# 4. The TDS stand-in: build when its dll is missing or older than its sources, start when the port is free.
Dll=SqlServer/bin/stub/SqlServer.dll
if [ ! -f "$Dll" ] || [ -n "$(find SqlServer -path SqlServer/bin -prune -o -path SqlServer/obj -prune -o -type f -newer "$Dll" -print)" ]; then
    dotnet build SqlServer -c Release -o SqlServer/bin/stub -nologo -v quiet
    touch "$Dll"
fi
if ! Answers "$Port"; then
    Log=/tmp/sqlserver-stand-in.log
    setsid nohup dotnet "$Dll" "$Port" > "$Log" 2>&1 < /dev/null &
    for _ in $(seq 60); do Answers "$Port" && break; sleep 0.5; done
    Answers "$Port" || { cat "$Log" >&2; echo "The SQL Server stand-in does not answer on port $Port" >&2; exit 1; }
fi
echo "SQL Server stand-in on localhost,$Port (log /tmp/sqlserver-stand-in.log)"
