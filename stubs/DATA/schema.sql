CREATE TABLE DATA (
  id INTEGER PRIMARY KEY,
  EmuNumber INTEGER,
  Name TEXT,
  Year TEXT,
  Manufacturer TEXT
);
INSERT INTO DATA (EmuNumber, Name, Year, Manufacturer) VALUES (1, 'Pac-Man', '1980', 'Namco');
INSERT INTO DATA (EmuNumber, Name, Year, Manufacturer) VALUES (1, 'Galaga', '1981', 'Namco');
INSERT INTO DATA (EmuNumber, Name, Year, Manufacturer) VALUES (2, 'Super Mario Bros.', '1985', 'Nintendo');
INSERT INTO DATA (EmuNumber, Name, Year, Manufacturer) VALUES (3, 'Sonic the Hedgehog', '1991', 'Sega');
