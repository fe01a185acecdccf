CREATE TABLE entity(id INTEGER PRIMARY KEY NOT NULL, parent_id INTEGER, name TEXT NOT NULL, timestamp TEXT);
CREATE TABLE property(id INTEGER PRIMARY KEY AUTOINCREMENT, entity_id INTEGER NOT NULL, key TEXT NOT NULL, value TEXT, timestamp TEXT);
CREATE TABLE custom_sequence(name TEXT, sequence_no INTEGER);
INSERT INTO custom_sequence(name, sequence_no) VALUES('entity', 1);
