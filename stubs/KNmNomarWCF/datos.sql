-- Data of the stand-in for the Kactus application server (stubs/KNmNomarWCF), loaded into an in-memory SQLite database at start.
CREATE TABLE usuarios (usuario TEXT PRIMARY KEY, clave TEXT, nombre TEXT);
INSERT INTO usuarios VALUES ('admin', 'kactus', 'Administrador');
INSERT INTO usuarios VALUES ('nomina', 'nomina1', 'Analista de nomina');
CREATE TABLE programas (programa TEXT PRIMARY KEY, ruta TEXT);
INSERT INTO programas VALUES ('NmNomar', 'C:\Kactus\NmNomar.exe');
INSERT INTO programas VALUES ('NmLiqui', 'C:\Kactus\NmLiqui.exe');
INSERT INTO programas VALUES ('NmVacac', 'C:\Kactus\NmVacac.exe');
CREATE TABLE salidas (usuario TEXT, empresa TEXT, programa TEXT, fecha DATETIME);
CREATE TABLE empleados (cod_empl INTEGER PRIMARY KEY, nom_empl TEXT, sal_basi REAL, cod_carg TEXT);
INSERT INTO empleados VALUES (1, 'Ana Perez', 2500000, 'ANA');
INSERT INTO empleados VALUES (2, 'Luis Gomez', 3100000, 'DES');
INSERT INTO empleados VALUES (3, 'Maria Rojas', 4200000, 'JEF');
CREATE TABLE cargos (cod_carg TEXT PRIMARY KEY, nom_carg TEXT);
INSERT INTO cargos VALUES ('ANA', 'Analista');
INSERT INTO cargos VALUES ('DES', 'Desarrollador');
INSERT INTO cargos VALUES ('JEF', 'Jefe de nomina');
