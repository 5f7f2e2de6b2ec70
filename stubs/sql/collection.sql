-- Stand-in catalog for SQL Server (this project's runs and tests): schema of DiversityCollection_IxreZaTest and DiversityCollection_IxreZa.
CREATE TABLE CollectionEvent (CollectionEventID int PRIMARY KEY, LocalityDescription varchar(1000), HabitatDescription varchar(1000),
  CollectionYear smallint, CollectionMonth smallint, CollectionDay smallint, CollectionEndYear smallint, CollectionEndMonth smallint,
  CollectionEndDay smallint, CollectorsEventNumber varchar(50));
CREATE TABLE CollectionEventLocalisation (CollectionEventID int NOT NULL, LocalisationSystemID int NOT NULL, Location1 varchar(255),
  Location2 varchar(255), LocationAccuracy varchar(50), PRIMARY KEY (CollectionEventID, LocalisationSystemID));
CREATE TABLE CollectionExternalDatasource (ExternalDatasourceID int PRIMARY KEY, ExternalDatasourceName varchar(255));
CREATE TABLE CollectionSpecimen (CollectionSpecimenID int PRIMARY KEY, CollectionEventID int, ExternalDatasourceID int, ReferenceTitle varchar(255));
CREATE TABLE CollectionProject (CollectionSpecimenID int NOT NULL, ProjectID int NOT NULL, PRIMARY KEY (CollectionSpecimenID, ProjectID));
CREATE TABLE CollectionAgent (CollectionSpecimenID int NOT NULL, CollectorsName varchar(255) NOT NULL, CollectorsSequence smallint,
  PRIMARY KEY (CollectionSpecimenID, CollectorsName));
CREATE TABLE IdentificationUnit (CollectionSpecimenID int NOT NULL, IdentificationUnitID int PRIMARY KEY, LastIdentificationCache varchar(255), Notes varchar(1000));
CREATE TABLE Identification (CollectionSpecimenID int NOT NULL, IdentificationUnitID int NOT NULL, IdentificationSequence smallint,
  IdentificationDate timestamp, IdentificationDay smallint, IdentificationMonth smallint, IdentificationYear smallint, TaxonomicName varchar(255),
  NameURI varchar(255), IdentificationCategory varchar(50), Notes varchar(1000), ResponsibleName varchar(255));
CREATE TABLE IdentificationUnitAnalysis (CollectionSpecimenID int NOT NULL, IdentificationUnitID int NOT NULL, AnalysisID int NOT NULL,
  AnalysisNumber varchar(50) NOT NULL, AnalysisResult varchar(255), ResponsibleName varchar(255), AnalysisDate varchar(50), Notes varchar(1000),
  PRIMARY KEY (CollectionSpecimenID, IdentificationUnitID, AnalysisID, AnalysisNumber));
CREATE TABLE AnalysisResult (AnalysisID int NOT NULL, AnalysisResult varchar(255) NOT NULL, DisplayText varchar(50), PRIMARY KEY (AnalysisID, AnalysisResult));
CREATE TABLE Collection (CollectionID int PRIMARY KEY, CollectionName varchar(255));
CREATE TABLE CollectionSpecimenPart (CollectionSpecimenID int NOT NULL, SpecimenPartID int NOT NULL, CollectionID int, PRIMARY KEY (CollectionSpecimenID, SpecimenPartID));
CREATE TABLE IdentificationUnitInPart (CollectionSpecimenID int NOT NULL, IdentificationUnitID int NOT NULL, SpecimenPartID int NOT NULL,
  PRIMARY KEY (CollectionSpecimenID, IdentificationUnitID, SpecimenPartID));
CREATE TABLE CollectionSpecimenReference (CollectionSpecimenID int NOT NULL, ReferenceID int NOT NULL, ReferenceTitle varchar(255), ReferenceURI varchar(255),
  PRIMARY KEY (CollectionSpecimenID, ReferenceID));
CREATE TABLE Project (ProjectID int PRIMARY KEY, Project varchar(50));
CREATE TABLE ProjectUser (LoginName varchar(50) NOT NULL, ProjectID int NOT NULL, ReadOnly boolean NOT NULL DEFAULT false, PRIMARY KEY (LoginName, ProjectID));
CREATE TABLE UserInfo (LoginName varchar(50) PRIMARY KEY, FullName varchar(255));
CREATE SCHEMA sys;
CREATE TABLE sys.database_principals (principal_id int PRIMARY KEY, name varchar(128) NOT NULL, type char(1) NOT NULL);
CREATE TABLE sys.database_role_members (role_principal_id int NOT NULL, member_principal_id int NOT NULL, PRIMARY KEY (role_principal_id, member_principal_id));
-- done by the host database itself: a new identification becomes the unit's LastIdentificationCache
CREATE FUNCTION identification_cache() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
  UPDATE IdentificationUnit SET LastIdentificationCache = NEW.TaxonomicName
    WHERE CollectionSpecimenID = NEW.CollectionSpecimenID AND IdentificationUnitID = NEW.IdentificationUnitID;
  RETURN NULL;
END $$;
CREATE TRIGGER identification_cache AFTER INSERT ON Identification FOR EACH ROW EXECUTE FUNCTION identification_cache();
GRANT USAGE ON SCHEMA public, sys TO admin, kartierer;
GRANT ALL ON ALL TABLES IN SCHEMA public, sys TO admin, kartierer;
GRANT ALL ON ALL SEQUENCES IN SCHEMA public, sys TO admin, kartierer;
