-- Stand-in catalog for SQL Server (this project's runs and tests): sample data of DiversityCollection_IxreZa (production).
SET client_encoding = 'UTF8';
INSERT INTO UserInfo (LoginName, FullName) VALUES ('admin', 'Anna Admin'), ('kartierer', 'Karl Kartierer');
INSERT INTO sys.database_principals (principal_id, name, type) VALUES (5, 'admin', 'S'), (6, 'kartierer', 'S'), (16400, 'Administrator', 'R'), (16401, 'User', 'R');
INSERT INTO sys.database_role_members (role_principal_id, member_principal_id) VALUES (16400, 5), (16401, 6);
INSERT INTO Project (ProjectID, Project) VALUES (1, 'Weidenkartierung'), (2, 'Auwaldmonitoring');
INSERT INTO ProjectUser (LoginName, ProjectID, ReadOnly) VALUES ('admin', 1, false), ('admin', 2, false), ('kartierer', 1, false), ('kartierer', 2, true);
INSERT INTO AnalysisResult (AnalysisID, AnalysisResult, DisplayText) VALUES (2, '-', '-'), (2, '+', '+'), (2, '2', '2'), (2, '3', '3'), (2, '4', '4'),
 (2, '5', '5'), (2, '6', '6'), (2, '7', '7'), (2, '8', '8'), (2, '9', '9'), (2, '99', '99'), (2, 'D', 'D'), (2, 'E', 'E'), (2, 'I', 'I'), (2, 'K', 'K'), (2, 'U', 'U'), (2, 'Z', 'Z');
INSERT INTO Collection (CollectionID, CollectionName) VALUES (1, 'Herbarium IxreZa');
INSERT INTO CollectionExternalDatasource (ExternalDatasourceID, ExternalDatasourceName) VALUES (1, 'Altdaten Herbar Huber'), (2, 'Kartierung IxreZa ab 2000');
INSERT INTO CollectionEvent (CollectionEventID, LocalityDescription, HabitatDescription, CollectionYear, CollectionMonth, CollectionDay,
 CollectionEndYear, CollectionEndMonth, CollectionEndDay, CollectorsEventNumber) VALUES
 (51, 'Würmufer bei Gauting', 'Silberweiden-Auwald', 1962, 7, 8, NULL, NULL, NULL, 'HU-1962-031'),
 (52, 'Ostersee-Moore bei Iffeldorf', 'Übergangsmoor, Bultenrand', 1991, 6, NULL, NULL, NULL, NULL, 'MA-1991-044'),
 (53, 'Forstenrieder Park, Waldrand', 'Schlagflur mit Vorwald', 2015, 4, 11, NULL, NULL, NULL, 'KK-2015-019'),
 (54, 'Auwald bei Tutzing', 'Bacheschenwald, sickerfeucht', 2020, 4, 2, 2020, 4, 5, 'AA-2020-006');
INSERT INTO CollectionEventLocalisation (CollectionEventID, LocalisationSystemID, Location1, Location2, LocationAccuracy) VALUES
 (51, 3, '7934', '22', '1/4 Quadrant'), (52, 3, '8034', '12', '1/4 Quadrant'), (53, 3, '7935', '23', '1/4 Quadrant'), (54, 3, '8033', '31', '1/4 Quadrant');
INSERT INTO CollectionSpecimen (CollectionSpecimenID, CollectionEventID, ExternalDatasourceID, ReferenceTitle) VALUES
 (501, 51, 1, 'Herbarbeleg Huber 1962/31'), (502, 52, 1, NULL), (503, 53, 2, NULL), (504, 54, 2, NULL);
INSERT INTO CollectionProject (CollectionSpecimenID, ProjectID) VALUES (501, 1), (502, 1), (503, 1), (504, 2);
INSERT INTO CollectionAgent (CollectionSpecimenID, CollectorsName, CollectorsSequence) VALUES
 (501, 'Huber, Josef', 1), (502, 'Maier, Gertrud', 1), (503, 'Kartierer, Karl', 1), (504, 'Admin, Anna', 1), (504, 'Kartierer, Karl', 2);
INSERT INTO CollectionSpecimenPart (CollectionSpecimenID, SpecimenPartID, CollectionID) VALUES (501, 701, 1), (502, 702, 1);
INSERT INTO IdentificationUnitInPart (CollectionSpecimenID, IdentificationUnitID, SpecimenPartID) VALUES (501, 601, 701), (502, 602, 702);
INSERT INTO Identification (CollectionSpecimenID, IdentificationUnitID, IdentificationSequence, IdentificationDate, IdentificationDay,
 IdentificationMonth, IdentificationYear, TaxonomicName, NameURI, IdentificationCategory, Notes, ResponsibleName) VALUES
 (501, 601, 1, '1962-07-08', 8, 7, 1962, 'Salix alba', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7001', 'determination', NULL, 'Josef Huber'),
 (502, 602, 1, '1991-06-15', 15, 6, 1991, 'Salix arenaria', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7005', 'determination', NULL, 'Gertrud Maier'),
 (502, 602, 2, '1995-11-03', 3, 11, 1995, 'Salix repens subsp. dunensis', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7004', 'revision', 'gültiger Name', 'Gertrud Maier'),
 (503, 603, 1, '2015-04-11', 11, 4, 2015, 'Salix caprea', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7002', 'determination', NULL, 'Karl Kartierer'),
 (504, 604, 1, '2020-04-05', 5, 4, 2020, 'Anemone nemorosa', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7101', 'determination', NULL, 'Anna Admin');
INSERT INTO IdentificationUnit (CollectionSpecimenID, IdentificationUnitID, LastIdentificationCache, Notes) VALUES
 (501, 601, 'Salix alba', 'alter Baum am Ufer'), (502, 602, 'Salix repens subsp. dunensis', 'kleiner Bestand am Moorrand'),
 (503, 603, 'Salix caprea', NULL), (504, 604, 'Anemone nemorosa', 'dichter Teppich unter Eschen');
INSERT INTO IdentificationUnitAnalysis (CollectionSpecimenID, IdentificationUnitID, AnalysisID, AnalysisNumber, AnalysisResult, ResponsibleName, AnalysisDate, Notes) VALUES
 (501, 601, 2, '1', '+', 'Josef Huber', '1962-07-08', NULL),
 (502, 602, 2, '1', '3', 'Gertrud Maier', '1991-06-15', NULL), (502, 602, 2, '2', '4', 'Gertrud Maier', '1995-11-03', 'Bestand kleiner geworden'),
 (504, 604, 2, '1', '+', 'Anna Admin', '2020-04-05', NULL);
INSERT INTO CollectionSpecimenReference (CollectionSpecimenID, ReferenceID, ReferenceTitle, ReferenceURI) VALUES
 (504, 3, 'Kartierer, K. & Admin, A. (2020): Frühjahrsgeophyten der Isarauen', 'http://references.example/DiversityReferences_IxreZa/3');
