-- NortaVex database: test plans and test records. The program creates the database
-- file from this script when the file is absent.
CREATE TABLE TScheme (FName TEXT PRIMARY KEY, FFrequency TEXT, FFailType TEXT, FTestType TEXT, FCycle TEXT);
CREATE TABLE TSchemeList (ID INTEGER PRIMARY KEY AUTOINCREMENT, FName TEXT, FNumber TEXT, FGroup TEXT, FProject TEXT,
  FTestTimer DATETIME, FParameter TEXT, FRLower TEXT, FRUpper TEXT, FRResult TEXT, FRUnit TEXT, FTimer TEXT, FModel TEXT,
  FCLower TEXT, FCUpper TEXT, FCResult TEXT, FPLower TEXT, FPUpper TEXT, FPResult TEXT, FFLower TEXT, FFUpper TEXT,
  FFResult TEXT, FResult TEXT);
CREATE TABLE TDataRecord (FSerial INTEGER, FTimer DATETIME, FInfo TEXT, FCompany TEXT, FOrder TEXT, FProductName TEXT,
  FProductNorm TEXT, FProductBar TEXT, FUser TEXT, FSchemeName TEXT, FFrequency TEXT, FFailType TEXT, FTestType TEXT,
  FCycle TEXT, FResult TEXT);
CREATE TABLE TDataRecordList (ID INTEGER PRIMARY KEY AUTOINCREMENT, FID INTEGER, FNumber TEXT, FGroup TEXT, FProject TEXT,
  FTestTimer DATETIME, FParameter TEXT, FRLower TEXT, FRUpper TEXT, FRResult TEXT, FRUnit TEXT, FTimer TEXT, FModel TEXT,
  FCLower TEXT, FCUpper TEXT, FCResult TEXT, FPLower TEXT, FPUpper TEXT, FPResult TEXT, FFLower TEXT, FFUpper TEXT,
  FFResult TEXT, FResult TEXT);

-- A sample plan of twelve rows (two groups of six).
INSERT INTO TScheme VALUES ('示例方案', '50', '继续', '单相', '1');
INSERT INTO TSchemeList (FName, FNumber, FGroup, FProject, FParameter, FRLower, FRUpper, FRUnit, FTimer, FModel,
  FCLower, FCUpper, FPLower, FPUpper, FFLower, FFUpper) VALUES
  ('示例方案', '1', '1', '接地电阻', '25', '0', '100', 'mΩ', '3', '1', '0', '0', '0', '0', '0', '0'),
  ('示例方案', '2', '1', '交流耐压', '1500', '0', '5', 'mA', '3', '1', '0', '0', '0', '0', '0', '0'),
  ('示例方案', '3', '1', '绝缘电阻', '500', '2', '500', 'MΩ', '3', '1', '0', '0', '0', '0', '0', '0'),
  ('示例方案', '4', '1', '泄漏电流', '242', '0', '3.5', 'mA', '3', '1', '0', '0', '0', '0', '0', '0'),
  ('示例方案', '5', '1', '功率', '220', '0', '0', '', '5', '1', '0.1', '5', '10', '1000', '0.5', '1'),
  ('示例方案', '6', '1', '低压启动', '187', '0', '0', '', '3', '1', '0.1', '5', '10', '1000', '0', '1'),
  ('示例方案', '7', '2', '接地电阻', '25', '0', '100', 'mΩ', '3', '1', '0', '0', '0', '0', '0', '0'),
  ('示例方案', '8', '2', '交流耐压', '1800', '0', '5', 'mA', '3', '1', '0', '0', '0', '0', '0', '0'),
  ('示例方案', '9', '2', '绝缘电阻', '1000', '2', '500', 'MΩ', '3', '1', '0', '0', '0', '0', '0', '0'),
  ('示例方案', '10', '2', '泄漏电流', '242', '0', '3.5', 'mA', '3', '1', '0', '0', '0', '0', '0', '0'),
  ('示例方案', '11', '2', '功率', '220', '0', '0', '', '5', '1', '0.1', '5', '10', '1000', '0.5', '1'),
  ('示例方案', '12', '2', '低压启动', '187', '0', '0', '', '3', '1', '0.1', '5', '10', '1000', '0', '1');
