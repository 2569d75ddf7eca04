-- Part of the SQL Server stand-in (not the real product): the PostgreSQL side that ChildCare's
-- SQL runs on unchanged. Run as the postgres user; safe to run again.
SELECT 'CREATE ROLE "OfficeDemoUser" LOGIN'
 WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'OfficeDemoUser') \gexec
ALTER ROLE "OfficeDemoUser" LOGIN PASSWORD '<db-password>';
SELECT 'CREATE DATABASE "OfficeDemo" OWNER "OfficeDemoUser"'
 WHERE NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = 'OfficeDemo') \gexec
ALTER ROLE "OfficeDemoUser" IN DATABASE "OfficeDemo" SET search_path = dbo, public;
\connect "OfficeDemo"
CREATE SCHEMA IF NOT EXISTS dbo AUTHORIZATION "OfficeDemoUser";
SELECT 'CREATE DOMAIN dbo.uniqueidentifier AS uuid'
 WHERE NOT EXISTS (SELECT 1 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace
                    WHERE n.nspname = 'dbo' AND t.typname = 'uniqueidentifier') \gexec
CREATE OR REPLACE FUNCTION dbo.newid() RETURNS uuid LANGUAGE sql AS 'SELECT gen_random_uuid()';
