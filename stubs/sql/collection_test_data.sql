-- Stand-in catalog for SQL Server (this project's runs and tests): sample data of DiversityCollection_IxreZaTest.
SET client_encoding = 'UTF8';
INSERT INTO UserInfo (LoginName, FullName) VALUES ('admin', 'Anna Admin'), ('kartierer', 'Karl Kartierer');
INSERT INTO sys.database_principals (principal_id, name, type) VALUES (5, 'admin', 'S'), (6, 'kartierer', 'S'), (16400, 'Administrator', 'R'), (16401, 'User', 'R');
INSERT INTO sys.database_role_members (role_principal_id, member_principal_id) VALUES (16400, 5), (16401, 6);
INSERT INTO Project (ProjectID, Project) VALUES (1, 'Weidenkartierung (Test)'), (2, 'Auwaldmonitoring (Test)');
INSERT INTO ProjectUser (LoginName, ProjectID, ReadOnly) VALUES ('admin', 1, false), ('admin', 2, false), ('kartierer', 1, false), ('kartierer', 2, true);
INSERT INTO AnalysisResult (AnalysisID, AnalysisResult, DisplayText) VALUES (2, '-', '-'), (2, '+', '+'), (2, '2', '2'), (2, '3', '3'), (2, '4', '4'),
 (2, '5', '5'), (2, '6', '6'), (2, '7', '7'), (2, '8', '8'), (2, '9', '9'), (2, '99', '99'), (2, 'D', 'D'), (2, 'E', 'E'), (2, 'I', 'I'), (2, 'K', 'K'), (2, 'U', 'U'), (2, 'Z', 'Z');
INSERT INTO Collection (CollectionID, CollectionName) VALUES (1, 'Herbarium IxreZa'), (2, 'Belegsammlung Kartierung');
INSERT INTO CollectionExternalDatasource (ExternalDatasourceID, ExternalDatasourceName) VALUES
 (1, 'Altdaten Herbar Huber'), (2, 'Biotopkartierung 1980-1990'), (3, 'Kartierung IxreZa ab 2000');
INSERT INTO CollectionEvent (CollectionEventID, LocalityDescription, HabitatDescription, CollectionYear, CollectionMonth, CollectionDay,
 CollectionEndYear, CollectionEndMonth, CollectionEndDay, CollectorsEventNumber) VALUES
 (11, 'Würmufer nördlich Leutstetten', 'Weichholzaue, lückiger Weidengürtel am Ufer', 1953, 6, 14, NULL, NULL, NULL, 'HU-1953-014'),
 (12, 'Isarleite bei Baierbrunn', 'Auwaldrand am Altwasser', 1957, 5, NULL, 1959, NULL, NULL, 'HU-1957-003'),
 (13, 'Kiesgrube bei Grünwald, Nordufer', 'Pioniergebüsch auf Kies', 1984, 4, 2, NULL, NULL, NULL, 'MA-1984-027'),
 (14, 'Deininger Moos, Graben am Feldweg', 'Niedermoorwiese, entwässert', 1987, NULL, NULL, NULL, NULL, NULL, 'MA-1987-112'),
 (15, 'Seeshaupt, Südufer des Starnberger Sees', 'Streuwiese am Seeufer', 2003, 7, 21, 2003, 7, 23, 'KK-2003-051'),
 (16, 'Osterseen, Nordufer', 'Kalkflachmoor, offene Stellen', 2006, 8, 5, NULL, NULL, NULL, 'KK-2006-008'),
 (17, 'Würmtal bei Leutstetten, Auwald', 'Eschen-Ulmen-Auwald, frisch', 2019, 4, 10, NULL, NULL, NULL, 'KK-2019-101'),
 (18, 'Bernrieder Park', 'Laubmischwald, feuchter Oberboden', 2019, 3, 28, NULL, NULL, NULL, 'AA-2019-087'),
 (19, 'Isarauen bei Pullach', 'Ufergehölz an der Bachböschung', 1955, 9, 1, NULL, NULL, NULL, 'HU-1955-022'),
 (20, 'Mühltal, Würmufer', 'Weidengebüsch am Altarm', 2001, 6, 1, 2002, 8, 15, 'KK-2001-004');
-- system 3: TK25 sheet and quadrant; system 4 (coordinates) must be ignored
INSERT INTO CollectionEventLocalisation (CollectionEventID, LocalisationSystemID, Location1, Location2, LocationAccuracy) VALUES
 (11, 3, '7934', '21', '1/4 Quadrant'), (12, 3, '7934', '34', '1/4 Quadrant'), (13, 3, '7935', '12', '1/4 Quadrant'),
 (14, 3, '7935', '43', '1/4 Quadrant'), (15, 3, '8034', '22', '1/4 Quadrant'), (16, 3, '8034', '41', '1/4 Quadrant'),
 (17, 3, '7934', '21', '1/4 Quadrant'), (18, 3, '8033', '', 'TK25'), (19, 3, '7935', '11', '1/4 Quadrant'),
 (20, 3, '7934', '13', '1/4 Quadrant'), (20, 4, '4459870', '5321450', '100 m');
INSERT INTO CollectionSpecimen (CollectionSpecimenID, CollectionEventID, ExternalDatasourceID, ReferenceTitle) VALUES
 (101, 11, 1, 'Herbarbeleg Huber 1953/14'), (102, 12, 1, NULL), (103, 13, 2, 'Huber & Maier 1988'), (104, 14, 2, NULL),
 (105, 15, 3, 'Maier 2005'), (106, 16, 3, NULL), (107, 17, 3, NULL), (108, 18, NULL, NULL), (109, 19, 1, NULL), (110, 20, 3, NULL);
INSERT INTO CollectionProject (CollectionSpecimenID, ProjectID) VALUES
 (101, 1), (102, 1), (103, 1), (104, 1), (105, 1), (106, 1), (107, 2), (108, 2), (109, 1), (110, 2);
INSERT INTO CollectionAgent (CollectionSpecimenID, CollectorsName, CollectorsSequence) VALUES
 (101, 'Huber, Josef', 1), (102, 'Huber, Josef', 1), (102, 'Maier, Gertrud', 2), (103, 'Maier, Gertrud', 1), (104, 'Maier, Gertrud', 1),
 (104, 'Huber, Josef', 2), (105, 'Kartierer, Karl', 1), (106, 'Kartierer, Karl', 1), (106, 'Admin, Anna', 2), (107, 'Kartierer, Karl', 1),
 (108, 'Admin, Anna', 1), (109, 'Huber, Josef', 1), (110, 'Kartierer, Karl', 1), (110, 'Lechner, Theresa', 2);
INSERT INTO CollectionSpecimenPart (CollectionSpecimenID, SpecimenPartID, CollectionID) VALUES
 (101, 301, 1), (102, 302, 1), (103, 303, 1), (105, 305, 2), (106, 306, 2), (109, 309, 1), (110, 310, 2);
INSERT INTO IdentificationUnitInPart (CollectionSpecimenID, IdentificationUnitID, SpecimenPartID) VALUES
 (101, 201, 301), (102, 202, 302), (103, 203, 303), (105, 205, 305), (106, 206, 306), (109, 209, 309), (110, 210, 310);
INSERT INTO Identification (CollectionSpecimenID, IdentificationUnitID, IdentificationSequence, IdentificationDate, IdentificationDay,
 IdentificationMonth, IdentificationYear, TaxonomicName, NameURI, IdentificationCategory, Notes, ResponsibleName) VALUES
 (101, 201, 1, '1953-06-14', 14, 6, 1953, 'Salix alba', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7001', 'determination', NULL, 'Josef Huber'),
 (102, 202, 1, '1957-05-20', 20, 5, 1957, 'Salix caprea', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7002', 'determination', NULL, 'Josef Huber'),
 (102, 202, 2, '1988-02-11', 11, 2, 1988, 'Salix alba', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7001', 'revision', 'Revision des Herbarbelegs', 'Gertrud Maier'),
 (103, 203, 1, '1984-04-02', 2, 4, 1984, 'Salix caprea', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7002', 'determination', NULL, 'Gertrud Maier'),
 (104, 204, 1, NULL, NULL, NULL, 1987, 'Salix repens', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7003', 'determination', 'nur steriles Material', 'Gertrud Maier'),
 (105, 205, 1, '2003-07-21', 21, 7, 2003, 'Salix repens', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7003', 'determination', NULL, 'Karl Kartierer'),
 (105, 205, 2, '2004-01-15', 15, 1, 2004, 'Salix repens subsp. dunensis', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7004', 'revision', 'Blattbehaarung geprüft', 'Gertrud Maier'),
 (106, 206, 1, '2006-08-05', 5, 8, 2006, 'Salix arenaria', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7005', 'determination', NULL, 'Karl Kartierer'),
 (107, 207, 1, '2019-04-10', 10, 4, 2019, 'Anemone nemorosa', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7101', 'determination', NULL, 'Karl Kartierer'),
 (108, 208, 1, '2019-03-28', 28, 3, 2019, 'Anemone ranunculoides', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7102', 'determination', 'nicht blühend', 'Anna Admin'),
 (108, 208, 2, '2019-05-02', 2, 5, 2019, 'Anemone nemorosa', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7101', 'confirmation', 'Blütenfarbe geprüft', 'Anna Admin'),
 (109, 209, 1, '1955-09-01', 1, 9, 1955, 'Salix alba', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7001', 'determination', NULL, 'Josef Huber'),
 (109, 209, 2, '2012-03-20', 20, 3, 2012, 'Salix caprea', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7002', 'revision', 'Herbarbeleg revidiert', 'Anna Admin'),
 (110, 210, 1, '2001-06-01', 1, 6, 2001, 'Salix vitellina', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7006', 'determination', NULL, 'Karl Kartierer'),
 (110, 210, 2, '2002-08-15', 15, 8, 2002, 'Salix alba', 'http://tnt.diversityworkbench.de/TaxonNames_Plants/7001', 'determination', 'gültiger Name', 'Karl Kartierer');
-- units after identifications, so the trigger leaves these caches as given; 209 is deliberately off (old name)
INSERT INTO IdentificationUnit (CollectionSpecimenID, IdentificationUnitID, LastIdentificationCache, Notes) VALUES
 (101, 201, 'Salix alba', 'großer Einzelbaum am Ufer'), (102, 202, 'Salix alba', 'Beleg ursprünglich als S. caprea bestimmt'),
 (103, 203, 'Salix caprea', NULL), (104, 204, 'Salix repens', 'Bestand nicht wiedergefunden'), (105, 205, 'Salix repens subsp. dunensis', 'ca. 20 Sträucher'),
 (106, 206, 'Salix arenaria', NULL), (107, 207, 'Anemone nemorosa', 'großflächiger Bestand, blühend'), (108, 208, 'Anemone nemorosa', 'wenige Exemplare'),
 (109, 209, 'Salix alba', 'Altbeleg'), (110, 210, 'Salix alba', 'Kopfweiden am Altarm');
INSERT INTO IdentificationUnitAnalysis (CollectionSpecimenID, IdentificationUnitID, AnalysisID, AnalysisNumber, AnalysisResult, ResponsibleName, AnalysisDate, Notes) VALUES
 (101, 201, 2, '1', '+', 'Josef Huber', '1953-06-14', 'Erstnachweis im Quadranten'), (101, 201, 2, '2', '3', 'Karl Kartierer', '2010-05-03', 'Bestand zurückgegangen'),
 (102, 202, 2, '1', '2', 'Gertrud Maier', '1988-02-11', NULL),
 (103, 203, 2, '1', 'D', 'Gertrud Maier', '1984-04-02', 'Beleg unsicher, Nachsuche nötig'),
 (105, 205, 2, '1', '4', 'Karl Kartierer', '2003-07-23', NULL), (105, 205, 2, '9', 'U', 'Anna Admin', '2018-09-12', 'Status aus Altdaten übernommen'),
 (106, 206, 2, '1', 'K', 'Karl Kartierer', '2006-08-05', NULL),
 (107, 207, 2, '1', '+', 'Karl Kartierer', '2019-04-10', 'Neufund'),
 (108, 208, 2, '1', '5', 'Anna Admin', '2019-05-02', NULL),
 (109, 209, 2, '1', '2', 'Josef Huber', '1955-09-01', NULL), (109, 209, 2, '2', '3', 'Anna Admin', '2012-03-20', NULL),
 (110, 210, 2, '1', 'Z', 'Karl Kartierer', '2001-06-01', NULL), (110, 210, 2, '2', 'I', 'Karl Kartierer', '2002-08-15', 'Kopfweiden gepflegt');
INSERT INTO CollectionSpecimenReference (CollectionSpecimenID, ReferenceID, ReferenceTitle, ReferenceURI) VALUES
 (105, 2, 'Maier, G. (2005): Salix repens subsp. dunensis im Alpenvorland – ein Neufund?', 'http://references.example/DiversityReferences_IxreZa/2');
