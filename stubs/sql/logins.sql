-- Stand-in for SQL Server (this project's runs and tests): the SQL logins as PostgreSQL roles; run in database postgres, re-runnable.
DO $$
BEGIN
  IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'admin') THEN CREATE ROLE admin LOGIN; END IF;
  IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'kartierer') THEN CREATE ROLE kartierer LOGIN; END IF;
END $$;
ALTER ROLE admin WITH LOGIN PASSWORD 'admin';
ALTER ROLE kartierer WITH LOGIN PASSWORD 'kartierer';
