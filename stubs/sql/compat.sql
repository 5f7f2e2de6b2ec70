-- Stand-in catalog for SQL Server (this project's runs and tests): T-SQL compatibility, loaded first into every catalog.
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
CREATE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT statement_timestamp()::timestamp';
CREATE FUNCTION day(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM $1)::int';
CREATE FUNCTION month(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM $1)::int';
CREATE FUNCTION year(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM $1)::int';
CREATE FUNCTION len(text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim($1, '' ''))';
CREATE FUNCTION user_name() RETURNS text LANGUAGE sql STABLE AS 'SELECT current_user::text';
GRANT EXECUTE ON FUNCTION getdate(), day(timestamp), month(timestamp), year(timestamp), len(text), user_name() TO PUBLIC;
