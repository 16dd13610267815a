-- Database of the PU-6 program: the schema and the rows the program needs before its first start.
-- The build makes pu6_install.sqlite3 from this file; the program renames it to pu6.sqlite3 at the first start.
CREATE TABLE tblPU6Param (ChiefFIO TEXT, Phone TEXT, DefaultYear INTEGER, DefaultQuarter INTEGER, DefaultPU6Type TEXT,
  dictionariesVersion INTEGER, softwareVersion TEXT);
CREATE TABLE tblPayer (payerId INTEGER, unp INTEGER, cShortName TEXT, FSZNREGDATE DATETIME, CREGDATE DATETIME,
  DONOTCHECKREGANDLIQDATES INTEGER, LiqSolutionDate DATETIME, CPAYERSTATECODE INTEGER, isConclusion INTEGER);
CREATE TABLE tblAverageSalary (Year INTEGER NOT NULL, Month INTEGER NOT NULL, Value NUMERIC, PRIMARY KEY(Year, Month));
CREATE TABLE tblASURPaid (Id INTEGER PRIMARY KEY AUTOINCREMENT, Year INTEGER, Quarter INTEGER, PayedYear NUMERIC,
  Month1 NUMERIC, Month2 NUMERIC, Month3 NUMERIC, EditDate DATETIME);
CREATE TABLE tblPU6Pack (PU6PackId INTEGER PRIMARY KEY, PackNum INTEGER, PayerId INTEGER, UNN TEXT, PayerName TEXT,
  PU6Type TEXT, Year INTEGER, Quarter INTEGER, PaymentSum NUMERIC, ContributionSum NUMERIC, Contribution NUMERIC,
  PU6Count INTEGER, CreationDate DATETIME, PayedYear NUMERIC, ASURPaidMonth1 NUMERIC, ASURPaidMonth2 NUMERIC,
  ASURPaidMonth3 NUMERIC, IsECP INTEGER, PortalQueryId INTEGER, ImpDate DATETIME);
CREATE TABLE tblPU6 (PU6Id INTEGER PRIMARY KEY, PU6PackId INTEGER NULL, PUPId INTEGER, PU6Type TEXT, PayerId INTEGER,
  EnsuranceNum TEXT, LName TEXT, FName TEXT, MName TEXT, Year INTEGER, Quarter INTEGER, Tariff NUMERIC,
  PaymentSum NUMERIC, ContributionSum NUMERIC, Contribution NUMERIC, ActivityPeriodCount INTEGER, ContributionCount INTEGER,
  FillDate DATETIME, Phone TEXT, ActivityTypeCode TEXT, PPSProfessionId INTEGER, ProfessionId INTEGER,
  ProfessionDetailId INTEGER, ComplexDoctorCode INTEGER, SpecialMark1 TEXT, SpecialMark2 TEXT, ProfessionCode INTEGER,
  ProfessionSubCode INTEGER, IsOKRB INTEGER NOT NULL ON CONFLICT REPLACE DEFAULT 0, ByConclusion INTEGER NOT NULL ON CONFLICT REPLACE DEFAULT 0,
  ImpDate DATETIME, IsCancel INTEGER, DOP DATETIME);
CREATE TABLE tblPU6ActivityPeriod (PU6AId INTEGER PRIMARY KEY, PU6Id INTEGER NOT NULL, PUPId INTEGER, PayerId INTEGER,
  DeteFrom DATETIME, DateTo DATETIME, ActivityTypeCode TEXT, ProfessionCodeText TEXT, ProfessionCode INTEGER,
  ProfessionSubCode INTEGER, ProfessionDetailCode INTEGER, ComplexDoctorCode INTEGER, IsOKRB INTEGER NOT NULL ON CONFLICT REPLACE DEFAULT 0,
  SpecialMark1 TEXT, SpecialMark2 TEXT, Extra1 TEXT, Extra2 TEXT, PPSProfessionId INTEGER, ProfessionId INTEGER,
  ProfessionDetailId INTEGER, IsCancel INTEGER);
CREATE TABLE tblPU6Contribution (PU6CId INTEGER PRIMARY KEY, PU6Id INTEGER NOT NULL, PUPId INTEGER, PayerId INTEGER,
  Year INTEGER, Month INTEGER, PaymentSum NUMERIC, ContributionSum NUMERIC, Tariff NUMERIC);
CREATE TABLE tblPU6Person (PersonId INTEGER PRIMARY KEY AUTOINCREMENT, EnsuranceNum TEXT NOT NULL,
  LName TEXT NOT NULL, FName TEXT NOT NULL, MName TEXT);
CREATE TABLE tblVELLABEXReport (vellabexReportId INTEGER PRIMARY KEY, payerId INTEGER, vellabexReportFormDate DATETIME,
  fileNum TEXT, vellabexPayerReportFileId INTEGER, reportType TEXT, xmlVersion TEXT, payerDocNum TEXT, startDate DATETIME,
  vellabexReportNum INTEGER, isClosed INTEGER, payerDocTypeId INTEGER, payerDocDate DATETIME, vellabexReportUnloadDate DATETIME);
CREATE TABLE tblVELLABEXReportRow (vellabexReportRowId INTEGER PRIMARY KEY, orderNum INTEGER NOT NULL, reason TEXT,
  okrbCode INTEGER, payerSubDivision TEXT, specialMark TEXT, activityTypeCode TEXT, tariff NUMERIC,
  vellabexProfessionId INTEGER, professionId INTEGER, professionDetailId INTEGER, vellabexReportId INTEGER NOT NULL,
  vellabexProfessionName TEXT, vellabexReportNum TEXT, vellabexReportRowNum TEXT, payerId INTEGER, reasonId INTEGER,
  subDivisionCode TEXT, subCode INTEGER, specialMark2 TEXT, workPlacesAmount INTEGER, beginDate DATETIME, endDate DATETIME,
  rowType TEXT NOT NULL, cancelDate DATETIME, parentId INTEGER, deletedByRow INTEGER, complexDoctorCode INTEGER,
  isProfessionByUse INTEGER, deletedByReportNum INTEGER, payerSubdivisionId INTEGER, isOKRBProfession INTEGER NOT NULL ON CONFLICT REPLACE DEFAULT 0,
  CertificationOrderDate DATETIME, CertificationOrderNum TEXT);
CREATE TABLE tblVELLABEXReply (vellabexReplyId INTEGER PRIMARY KEY, vellabexReportId INTEGER, vellabexStatus INTEGER,
  payerId INTEGER, formDate DATETIME);
CREATE TABLE tblVELLABEXReplyMessage (vellabexReplyId INTEGER, vellabexRowId INTEGER, message TEXT);
CREATE TABLE tblVELLABEXReportAddition (vellabexReportId INTEGER, importDate DATETIME);
CREATE TABLE tblTariff (tariffId INTEGER PRIMARY KEY, part1 NUMERIC);
CREATE TABLE tblVELLABEXActivityTypeCode (vellabexActivityTypeCodeId INTEGER PRIMARY KEY, vellabexActivityTypeCodeShortName TEXT NOT NULL);
CREATE TABLE tblVELLABEXActivityTypeCode_Tariff (vellabexActivityTypeCodeId INTEGER, tariffId INTEGER, beginDate DATETIME, endDate DATETIME);
CREATE TABLE tblVELLABEXProfession (professionId INTEGER PRIMARY KEY, OKRBCode INTEGER, subcode INTEGER, OKRBName TEXT,
  vellabexName TEXT, ACTIVITYTYPECODE_BYUSE INTEGER, beginDate DATETIME, recExpireDate DATETIME);
CREATE TABLE tblVELLABEXProfessionOKRB (professionId INTEGER PRIMARY KEY, OKRBCode INTEGER, subcode INTEGER, OKRBName TEXT,
  beginDate DATETIME, recExpireDate DATETIME);
CREATE TABLE tblProfessionDetail (professionDetailId INTEGER PRIMARY KEY, professionDetailCode INTEGER,
  professionDetailTypeCode INTEGER, professionDetailName TEXT, professionDetailType TEXT);
CREATE TABLE tblComplexDoctor (complexDoctorCode INTEGER PRIMARY KEY, doctorPost TEXT NOT NULL, departmentName TEXT NOT NULL);
CREATE TABLE tblVELLABEXSpecialMark (specialMarkId INTEGER PRIMARY KEY, specialMarkCode TEXT, implementationDate DATETIME, exclusionDate DATETIME,
  isOKRBSpecialMark INTEGER NOT NULL ON CONFLICT REPLACE DEFAULT 0, docNum TEXT, paragraphNum TEXT, resolution TEXT);
CREATE TABLE TBLPPSPROFESSION_SPECIALMARK (professionId INTEGER, specialMarkId INTEGER, vellabexActivityTypeCodeId INTEGER,
  beginDate DATETIME, recExpireDate DATETIME);
CREATE TABLE tblProfessionOKRB_SpecialMark (professionId INTEGER, specialMarkId INTEGER, specialMarkCode TEXT, activityTypeCode TEXT,
  beginDate DATETIME, recExpireDate DATETIME);

-- The single row of program parameters and versions (updated without WHERE).
INSERT INTO tblPU6Param (ChiefFIO, Phone, DefaultYear, DefaultQuarter, DefaultPU6Type, dictionariesVersion, softwareVersion)
  VALUES (NULL, NULL, NULL, NULL, NULL, 1, '6.4.1');

-- A small made-up set of dictionary rows.
INSERT INTO tblTariff (tariffId, part1) VALUES (1, 9.0), (2, 6.0), (3, 3.0);
INSERT INTO tblVELLABEXActivityTypeCode (vellabexActivityTypeCodeId, vellabexActivityTypeCodeShortName)
  VALUES (1, 'СП1'), (2, 'ПОЛЕФАКТ'), (3, 'СП2'), (4, 'ВОДИТЕЛЬ'), (22, 'МЕДРАБ');
INSERT INTO tblVELLABEXActivityTypeCode_Tariff (vellabexActivityTypeCodeId, tariffId, beginDate, endDate)
  VALUES (1, 1, '2009-01-01 00:00:00', NULL), (2, 3, '2009-01-01 00:00:00', NULL), (3, 2, '2009-01-01 00:00:00', NULL),
         (4, 2, '2009-01-01 00:00:00', NULL), (22, 3, '2009-01-01 00:00:00', NULL);
INSERT INTO tblProfessionDetail (professionDetailId, professionDetailCode, professionDetailTypeCode, professionDetailName, professionDetailType)
  VALUES (1, 101, 1, 'Подземные работы', 'Условия труда'), (2, 201, 2, 'Горячий цех', 'Место работы');
INSERT INTO tblComplexDoctor (complexDoctorCode, doctorPost, departmentName)
  VALUES (1, 'Врач-хирург', 'Хирургическое отделение');
INSERT INTO tblVELLABEXProfession (professionId, OKRBCode, subcode, OKRBName, vellabexName, ACTIVITYTYPECODE_BYUSE, beginDate, recExpireDate)
  VALUES (1, 7212, 1, 'Электрогазосварщик', 'Электрогазосварщик, занятый на резке и ручной сварке', 0, '2009-01-01 00:00:00', NULL),
         (2, 8322, 2, 'Водитель автомобиля', 'Водитель автобуса регулярных городских пассажирских маршрутов', 0, '2009-01-01 00:00:00', NULL),
         (3, 2221, 3, 'Врач-специалист', 'Врач-хирург хирургического отделения', 0, '2009-01-01 00:00:00', NULL);
INSERT INTO tblVELLABEXProfessionOKRB (professionId, OKRBCode, subcode, OKRBName, beginDate, recExpireDate)
  VALUES (1, 7212, NULL, 'Электрогазосварщик', '2009-01-01 00:00:00', NULL),
         (2, 8322, NULL, 'Водитель автомобиля', '2009-01-01 00:00:00', NULL);
INSERT INTO tblVELLABEXSpecialMark (specialMarkId, specialMarkCode, implementationDate, exclusionDate, isOKRBSpecialMark, docNum, paragraphNum, resolution)
  VALUES (1, '1/1/2/-/-/-/-', '2009-01-01 00:00:00', NULL, 0, '1', '1', 'Список № 1'),
         (2, '2/1/-/-/2/-/-', '2009-01-01 00:00:00', NULL, 0, '2.1', '2', 'Список № 2'),
         (3, '2/3/1/-/-/-/-', '2009-01-01 00:00:00', NULL, 1, '2', '3', 'Список № 2');
INSERT INTO TBLPPSPROFESSION_SPECIALMARK (professionId, specialMarkId, vellabexActivityTypeCodeId, beginDate, recExpireDate)
  VALUES (1, 1, 1, '2009-01-01 00:00:00', NULL), (2, 2, 4, '2009-01-01 00:00:00', NULL), (3, 2, 22, '2009-01-01 00:00:00', NULL);
INSERT INTO tblProfessionOKRB_SpecialMark (professionId, specialMarkId, specialMarkCode, activityTypeCode, beginDate, recExpireDate)
  VALUES (1, 3, '2/3/1/-/-/-/-', 'СП2', '2009-01-01 00:00:00', NULL);
