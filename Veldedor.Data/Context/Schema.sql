-- Schéma de DatabaseContext (mappage EF6 sans pluralisation) ; le fournisseur SQLite d'EF6 ne crée pas de tables.
CREATE TABLE IF NOT EXISTS "ProjectZoneDB" ("Id" int NOT NULL PRIMARY KEY, "Name" nvarchar, "Information" nvarchar, "Subtitle" nvarchar, "PositionX" float NOT NULL, "PositionY" float NOT NULL, "Color" nvarchar);
CREATE TABLE IF NOT EXISTS "ProjectDB" ("Id" int NOT NULL PRIMARY KEY, "Name" nvarchar, "Category" int NOT NULL, "Date" int NOT NULL, "Information" nvarchar, "PositionX" float NOT NULL, "PositionY" float NOT NULL, "Subtitle" nvarchar, "IsANRU" bit NOT NULL, "IsOIN" bit NOT NULL, "ProjectZoneDB_Id" int REFERENCES "ProjectZoneDB" ("Id"));
CREATE TABLE IF NOT EXISTS "ProjectTransportDB" ("Id" int NOT NULL PRIMARY KEY, "LigneId" int NOT NULL, "Name" nvarchar, "Date" int NOT NULL, "Information" nvarchar);
CREATE TABLE IF NOT EXISTS "TimelineDB" ("Id" int NOT NULL PRIMARY KEY, "ImageId" int NOT NULL, "Month" int NOT NULL, "Year" int NOT NULL, "ProjectZoneDB_Id" int REFERENCES "ProjectZoneDB" ("Id"));
CREATE TABLE IF NOT EXISTS "ImageIdDB" ("Id" int NOT NULL PRIMARY KEY, "ProjectDB_Id" int REFERENCES "ProjectDB" ("Id"), "ProjectTransportDB_Id" int REFERENCES "ProjectTransportDB" ("Id"), "ProjectZoneDB_Id" int REFERENCES "ProjectZoneDB" ("Id"));
CREATE TABLE IF NOT EXISTS "OINAreaDB" ("Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, "ImageMapId" int NOT NULL, "ImageId" int NOT NULL, "Information" nvarchar);
CREATE TABLE IF NOT EXISTS "ANRUAreaDB" ("Id" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, "Information" nvarchar, "ImageId" int NOT NULL);
CREATE TABLE IF NOT EXISTS "Settings" ("SettingsId" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, "TimeStamp" bigint NOT NULL, "authenticationKey" nvarchar);
