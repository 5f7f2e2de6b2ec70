-- Stand-in catalog for SQL Server (this project's runs and tests): DiversityReferences_IxreZa, schema and sample references.
SET client_encoding = 'UTF8';
CREATE TABLE Reference (ReferenceID int PRIMARY KEY, Title varchar(4000), Authors varchar(1000), PublicationYear smallint,
  Periodical varchar(255), Volume varchar(50), Pages varchar(50));
-- URI of a reference: 'http://references.example/DiversityReferences_IxreZa/' + ReferenceID
INSERT INTO Reference (ReferenceID, Title, Authors, PublicationYear, Periodical, Volume, Pages) VALUES
 (1, 'Die Weiden der Flussauen Südbayerns', 'Huber, J.; Maier, G.', 1988, 'Mitteilungen der Floristischen Arbeitsgemeinschaft Südbayern', '14', '45-78'),
 (2, 'Salix repens subsp. dunensis im Alpenvorland – ein Neufund?', 'Maier, G.', 2005, 'Floristische Rundbriefe Alpenvorland', '31', '101-109'),
 (3, 'Frühjahrsgeophyten der Isarauen', 'Kartierer, K.; Admin, A.', 2020, 'Naturschutz im Alpenvorland', '7', '33-41');
GRANT USAGE ON SCHEMA public TO admin, kartierer;
GRANT ALL ON ALL TABLES IN SCHEMA public TO admin, kartierer;
