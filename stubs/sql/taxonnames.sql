-- Stand-in catalog for SQL Server (this project's runs and tests): TaxonNames_Plants, schema and sample names.
SET client_encoding = 'UTF8';
CREATE TABLE TaxonName (NameID int PRIMARY KEY, TaxonName varchar(255) NOT NULL, ParentNameID int, AcceptedNameID int);
-- URI of a name: 'http://tnt.diversityworkbench.de/TaxonNames_Plants/' + NameID; synonyms have no parent
INSERT INTO TaxonName (NameID, TaxonName, ParentNameID, AcceptedNameID) VALUES
 (7000, 'Salix', NULL, NULL), (7001, 'Salix alba', 7000, NULL), (7002, 'Salix caprea', 7000, NULL), (7003, 'Salix repens', 7000, NULL),
 (7004, 'Salix repens subsp. dunensis', 7003, NULL), (7005, 'Salix arenaria', NULL, 7004), (7006, 'Salix vitellina', NULL, 7001),
 (7100, 'Anemone', NULL, NULL), (7101, 'Anemone nemorosa', 7100, NULL), (7102, 'Anemone ranunculoides', 7100, NULL),
 (7200, 'Sambucus', NULL, NULL), (7201, 'Sambucus nigra', 7200, NULL), (7202, 'Sambucus racemosa', 7200, NULL),
 (7300, 'Sanguisorba', NULL, NULL), (7301, 'Sanguisorba minor', 7300, NULL),
 (7400, 'Angelica', NULL, NULL), (7401, 'Angelica sylvestris', 7400, NULL);
GRANT USAGE ON SCHEMA public TO admin, kartierer;
GRANT ALL ON ALL TABLES IN SCHEMA public TO admin, kartierer;
