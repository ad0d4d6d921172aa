-- Schema of the empty standalone database (StandAloneDB.sqlite is built from this file with
-- sqlite3). Tables and columns are those the DAOs register and query; types are the names
-- TableColumnInfo.GetComparableTableColumnInfo compares (INTEGER, TEXT, DATETIME, DOUBLE).
-- MetaInformation holds the rows MetaInformationDAO.TableValid requires; version is the last
-- target of VersionUpgraderProvider's chain (DBVersion.xml).
CREATE TABLE MetaInformation (MetaInformationId INTEGER PRIMARY KEY AUTOINCREMENT, MetaKey TEXT, MetaValue TEXT);
INSERT INTO MetaInformation (MetaKey, MetaValue) VALUES ('version', '6.0');
INSERT INTO MetaInformation (MetaKey, MetaValue) VALUES ('next_value', '1');
INSERT INTO MetaInformation (MetaKey, MetaValue) VALUES ('prefix', '');
INSERT INTO MetaInformation (MetaKey, MetaValue) VALUES ('min_digits', '1');
CREATE TABLE Client (ClientId INTEGER PRIMARY KEY AUTOINCREMENT, ClientNo TEXT, DateCreated DATETIME, FirstName TEXT, LastName TEXT,
  Gender INTEGER, DateBirth DATETIME, Address1 TEXT, Address2 TEXT, Address3 TEXT, City TEXT, Zip TEXT, State TEXT, Phone TEXT,
  PhoneCell TEXT, PhoneWork TEXT, Fax TEXT, Email TEXT, Occupation TEXT, DispenserName TEXT, DateModified DATETIME, ModifiedBy TEXT,
  SocialSecurity TEXT, Referral TEXT, Physician TEXT, Insurance1 TEXT, Insurance1No TEXT, Insurance2 TEXT, Insurance2No TEXT,
  Selection TEXT, Comments TEXT, Other TEXT, MajorVersion INTEGER, MinorVersion INTEGER);
CREATE TABLE ClientPrivate (ClientPrivateId INTEGER PRIMARY KEY AUTOINCREMENT, Data TEXT, DateCreated DATETIME, Description TEXT, DataFormatVersion INTEGER);
CREATE TABLE Fitting (FittingId INTEGER PRIMARY KEY AUTOINCREMENT, Data TEXT, DateCreated DATETIME, Description TEXT, DataFormatVersion INTEGER);
CREATE TABLE Audiogram (AudiogramId INTEGER PRIMARY KEY AUTOINCREMENT, Data TEXT, DateCreated DATETIME, ModuleId INTEGER, DataFormatVersion INTEGER, AudibleContrastThreshold DOUBLE);
CREATE TABLE Selection (SelectionId INTEGER PRIMARY KEY AUTOINCREMENT, Data TEXT, DateCreated DATETIME, Description TEXT, DataFormatVersion INTEGER, InstrumentName TEXT, InstrumentSerialNumber TEXT);
CREATE TABLE RemoteControl (RemoteControlId INTEGER PRIMARY KEY AUTOINCREMENT, Data TEXT, DateCreated DATETIME, Description TEXT, DataFormatVersion INTEGER, Name TEXT, SerialNumber TEXT);
CREATE TABLE InstrumentLogging (InstrumentLoggingId INTEGER PRIMARY KEY AUTOINCREMENT, ClientId INTEGER, Data TEXT, DateCreated DATETIME, Description TEXT, DataFormatVersion INTEGER);
CREATE TABLE InSituRECDMeasurement (InSituRECDMeasurementId INTEGER PRIMARY KEY AUTOINCREMENT, ClientId INTEGER, Data TEXT, DateCreated DATETIME, Description TEXT, DataFormatVersion INTEGER);
CREATE TABLE UserSetting (UserSettingId INTEGER PRIMARY KEY AUTOINCREMENT, Username TEXT, Data TEXT, DataFormatVersion INTEGER, ModuleId INTEGER);
CREATE TABLE ActivityLogging (ActivityLoggingId INTEGER PRIMARY KEY AUTOINCREMENT, LogUserId INTEGER, LogUserName TEXT, ClientId INTEGER, ClientNumber TEXT, LogDate DATETIME, Operation TEXT);
-- Column order as SessionDAO's SessionToDeleteTemp copy (INSERT ... SELECT *) expects.
CREATE TABLE Session (SessionId INTEGER PRIMARY KEY AUTOINCREMENT, UserSettingId INTEGER, ClientId INTEGER, ClientPrivateId INTEGER,
  FittingLeftId INTEGER, FittingRightId INTEGER, AudiogramLeftId INTEGER, AudiogramRightId INTEGER, SelectionLeftId INTEGER,
  SelectionRightId INTEGER, RemoteControlId INTEGER, DateCreated DATETIME, ModuleId INTEGER, InstrumentLoggingLeftId INTEGER,
  InstrumentLoggingRightId INTEGER);
