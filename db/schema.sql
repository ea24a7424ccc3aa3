-- The grade master's database (MariaDB): tables, the five stored procedures the page calls, a small seed.
-- Every procedure takes flag, its inputs and OUT ResultId, OutParaID, OutParaTable. Inside a procedure
-- a parameter hides a column of the same name, so every column is qualified with a table alias.

CREATE TABLE tbSpecification (
  SpecID INT AUTO_INCREMENT PRIMARY KEY,
  SpecNm VARCHAR(100) NOT NULL UNIQUE,
  SpecDescription VARCHAR(255) NOT NULL DEFAULT ''
);

CREATE TABLE tbTestCategory (
  TestCatID INT AUTO_INCREMENT PRIMARY KEY,
  TestCatNm VARCHAR(100) NOT NULL UNIQUE,
  TestCatDescription VARCHAR(255) NOT NULL DEFAULT '',
  Quantity INT NOT NULL DEFAULT 1 -- 1 single, 2 multiple
);

CREATE TABLE tbTestTypeMaster (
  TestTypeID INT AUTO_INCREMENT PRIMARY KEY,
  TestCatID INT NOT NULL REFERENCES tbTestCategory (TestCatID),
  TestTypeNm VARCHAR(100) NOT NULL,
  TestTypeDescription VARCHAR(255) NOT NULL DEFAULT '',
  Observation INT NOT NULL DEFAULT 0,
  Remark VARCHAR(255) NOT NULL DEFAULT '',
  UNIQUE (TestCatID, TestTypeNm)
);

-- A para of a test type; ParaDataType 1 is a number with min/max limits, anything else has none.
CREATE TABLE tbParaMaster (
  ParaID INT AUTO_INCREMENT PRIMARY KEY,
  TestTypeID INT NOT NULL REFERENCES tbTestTypeMaster (TestTypeID),
  ParaNm VARCHAR(100) NOT NULL,
  ParaDataType INT NOT NULL DEFAULT 1
);

-- One row a test type of a grade (GradeCode) of a specification.
CREATE TABLE tbGradeMaster (
  GradeID INT AUTO_INCREMENT PRIMARY KEY,
  SpecID INT NOT NULL REFERENCES tbSpecification (SpecID),
  TestTypeID INT NOT NULL REFERENCES tbTestTypeMaster (TestTypeID),
  GradeCode VARCHAR(50) NOT NULL,
  GradeDescription VARCHAR(255) NOT NULL DEFAULT '',
  UNIQUE (SpecID, GradeCode, TestTypeID)
);

-- The paras of a grade row, with their limits.
CREATE TABLE tbElementDetails (
  ElementID INT AUTO_INCREMENT PRIMARY KEY,
  ParaID INT NOT NULL REFERENCES tbParaMaster (ParaID),
  GradeID INT NOT NULL REFERENCES tbGradeMaster (GradeID),
  MinValue DECIMAL(18, 2) NOT NULL DEFAULT 0,
  `MaxValue` DECIMAL(18, 2) NOT NULL DEFAULT 0,
  SetDefault TINYINT(1) NOT NULL DEFAULT 0,
  UNIQUE (ParaID, GradeID)
);

CREATE TABLE tbAuditData (
  AuditID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NOT NULL,
  ActionDate VARCHAR(20) NOT NULL,
  ActionCategory INT NOT NULL,
  ItemID INT NOT NULL,
  TableName VARCHAR(100) NOT NULL,
  ActionComment INT NOT NULL,
  Remark VARCHAR(255) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE PROCEDURE sp_tbSpecification (IN flag INT, IN SpecID INT, IN SpecNm VARCHAR(100), IN SpecDescription VARCHAR(255),
  OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
  IF flag = 3 THEN      -- the grade codes of a specification
    SELECT DISTINCT g.GradeCode FROM tbGradeMaster g WHERE g.SpecID = SpecID ORDER BY g.GradeCode;
  ELSEIF flag = 4 THEN  -- the specifications whose names start with SpecNm
    SELECT s.SpecID, s.SpecNm FROM tbSpecification s WHERE s.SpecNm LIKE CONCAT(SpecNm, '%') ORDER BY s.SpecNm;
  ELSEIF flag = 8 THEN  -- the id of a specification by name
    SELECT s.SpecID FROM tbSpecification s WHERE s.SpecNm = SpecNm;
  END IF;
END //

CREATE PROCEDURE sp_tbTestCategory (IN flag INT, IN TestCatId INT, IN TestCatNm VARCHAR(100), IN TestCatDescription VARCHAR(255),
  IN Quantity INT, OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
  IF flag = 1 THEN
    IF EXISTS (SELECT 1 FROM tbTestCategory c WHERE c.TestCatNm = TestCatNm) THEN
      SET ResultId = '2';
    ELSE
      INSERT INTO tbTestCategory (TestCatNm, TestCatDescription, Quantity) VALUES (TestCatNm, TestCatDescription, Quantity);
      SET ResultId = '1', OutParaID = LAST_INSERT_ID(), OutParaTable = 'tbTestCategory';
    END IF;
  ELSEIF flag = 2 THEN
    SELECT c.TestCatID, c.TestCatNm, c.TestCatDescription, c.Quantity FROM tbTestCategory c ORDER BY c.TestCatNm;
  ELSEIF flag = 8 THEN
    SELECT c.TestCatID, c.TestCatNm, 0 AS SetDefault FROM tbTestCategory c ORDER BY c.TestCatNm;
  END IF;
END //

CREATE PROCEDURE sp_tbTestTypeMaster (IN flag INT, IN TestTypeId INT, IN TestCatID INT, IN TestTypeNm VARCHAR(100),
  IN TestTypeDescription VARCHAR(255), IN Observation INT, IN Remark VARCHAR(255),
  OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
  IF flag = 1 THEN
    IF EXISTS (SELECT 1 FROM tbTestTypeMaster t WHERE t.TestCatID = TestCatID AND t.TestTypeNm = TestTypeNm) THEN
      SET ResultId = '2';
    ELSE
      INSERT INTO tbTestTypeMaster (TestCatID, TestTypeNm, TestTypeDescription, Observation, Remark)
        VALUES (TestCatID, TestTypeNm, TestTypeDescription, Observation, Remark);
      SET ResultId = '1', OutParaID = LAST_INSERT_ID(), OutParaTable = 'tbTestTypeMaster';
    END IF;
  ELSEIF flag IN (2, 12, 13) THEN  -- 12: the test types of one category
    SELECT t.TestTypeID, t.TestTypeNm, t.TestTypeDescription, t.TestCatID, c.TestCatNm, 0 AS SetDefault
      FROM tbTestTypeMaster t JOIN tbTestCategory c ON c.TestCatID = t.TestCatID
      WHERE flag <> 12 OR t.TestCatID = TestCatID ORDER BY c.TestCatNm, t.TestTypeNm;
  END IF;
END //

CREATE PROCEDURE sp_tbGradeMaster (IN flag INT, IN GradeID INT, IN SpecID INT, IN TestTypeID INT, IN GradeCode VARCHAR(50),
  IN GradeDescription VARCHAR(255), OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
  IF flag = 1 THEN      -- add a test type to a grade; when it is there, update a given description
    IF EXISTS (SELECT 1 FROM tbGradeMaster g WHERE g.SpecID = SpecID AND g.GradeCode = GradeCode AND g.TestTypeID = TestTypeID) THEN
      UPDATE tbGradeMaster g SET g.GradeDescription = GradeDescription
        WHERE g.SpecID = SpecID AND g.GradeCode = GradeCode AND g.TestTypeID = TestTypeID AND GradeDescription <> '';
      SET ResultId = '2';
    ELSE
      INSERT INTO tbGradeMaster (SpecID, TestTypeID, GradeCode, GradeDescription) VALUES (SpecID, TestTypeID, GradeCode, GradeDescription);
      SET ResultId = '1', OutParaID = LAST_INSERT_ID(), OutParaTable = 'tbGradeMaster';
    END IF;
  ELSEIF flag = 9 THEN  -- the categories, then the test types, SetDefault 1 where in the grade
    SELECT c.TestCatID, c.TestCatNm,
        EXISTS (SELECT 1 FROM tbGradeMaster g JOIN tbTestTypeMaster t ON t.TestTypeID = g.TestTypeID
                WHERE g.SpecID = SpecID AND g.GradeCode = GradeCode AND t.TestCatID = c.TestCatID) AS SetDefault
      FROM tbTestCategory c ORDER BY c.TestCatNm;
    SELECT t.TestTypeID, t.TestTypeNm, t.TestTypeDescription, t.TestCatID, c.TestCatNm,
        EXISTS (SELECT 1 FROM tbGradeMaster g WHERE g.SpecID = SpecID AND g.GradeCode = GradeCode AND g.TestTypeID = t.TestTypeID) AS SetDefault
      FROM tbTestTypeMaster t JOIN tbTestCategory c ON c.TestCatID = t.TestCatID ORDER BY c.TestCatNm, t.TestTypeNm;
  ELSEIF flag = 10 THEN -- the paras of a grade row
    SELECT e.ParaID, p.TestTypeID, p.ParaNm, e.MinValue, e.`MaxValue`, e.SetDefault, p.ParaDataType
      FROM tbElementDetails e JOIN tbParaMaster p ON p.ParaID = e.ParaID WHERE e.GradeID = GradeID ORDER BY p.ParaNm;
  ELSEIF flag = 11 THEN -- the grade row of a test type
    SELECT g.GradeID FROM tbGradeMaster g WHERE g.SpecID = SpecID AND g.GradeCode = GradeCode AND g.TestTypeID = TestTypeID;
  ELSEIF flag = 13 THEN -- the test types of the category in TestTypeID, SetDefault 1 where in the grade
    SELECT t.TestTypeID, t.TestTypeNm, t.TestTypeDescription, t.TestCatID, c.TestCatNm,
        EXISTS (SELECT 1 FROM tbGradeMaster g WHERE g.SpecID = SpecID AND g.GradeCode = GradeCode AND g.TestTypeID = t.TestTypeID) AS SetDefault
      FROM tbTestTypeMaster t JOIN tbTestCategory c ON c.TestCatID = t.TestCatID WHERE t.TestCatID = TestTypeID ORDER BY t.TestTypeNm;
  ELSEIF flag = 14 THEN -- the paras of a test type that the grade row lacks
    SELECT p.ParaID, p.ParaNm, p.ParaDataType, p.TestTypeID FROM tbParaMaster p
      WHERE p.TestTypeID = TestTypeID AND NOT EXISTS (SELECT 1 FROM tbElementDetails e WHERE e.GradeID = GradeID AND e.ParaID = p.ParaID)
      ORDER BY p.ParaNm;
  ELSEIF flag = 16 THEN -- take the category whose id is in GradeDescription off the grade, unless its rows have paras
    IF EXISTS (SELECT 1 FROM tbGradeMaster g JOIN tbTestTypeMaster t ON t.TestTypeID = g.TestTypeID
               JOIN tbElementDetails e ON e.GradeID = g.GradeID
               WHERE g.GradeCode = GradeCode AND t.TestCatID = GradeDescription) THEN
      SET ResultId = '0';
    ELSE
      DELETE g FROM tbGradeMaster g JOIN tbTestTypeMaster t ON t.TestTypeID = g.TestTypeID
        WHERE g.GradeCode = GradeCode AND t.TestCatID = GradeDescription;
      SET ResultId = '1';
    END IF;
  ELSEIF flag = 17 THEN -- the rows of a grade code with their description
    SELECT g.GradeID, g.GradeCode, g.GradeDescription FROM tbGradeMaster g WHERE g.GradeCode = GradeCode ORDER BY g.GradeID;
  ELSEIF flag = 20 THEN -- take a test type off the grade, unless its row has paras
    IF EXISTS (SELECT 1 FROM tbGradeMaster g JOIN tbElementDetails e ON e.GradeID = g.GradeID
               WHERE g.SpecID = SpecID AND g.GradeCode = GradeCode AND g.TestTypeID = TestTypeID) THEN
      SET ResultId = '1';
    ELSE
      DELETE g FROM tbGradeMaster g WHERE g.SpecID = SpecID AND g.GradeCode = GradeCode AND g.TestTypeID = TestTypeID;
      SET ResultId = '0';
    END IF;
  END IF;
END //

CREATE PROCEDURE sp_tbElementDetails (IN flag INT, IN ParaID INT, IN GradeID INT, IN MinValue DECIMAL(18, 2),
  IN `MaxValue` DECIMAL(18, 2), IN SetDefault INT, OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
  IF flag = 1 THEN      -- add a para to a grade row, or update its limits
    INSERT INTO tbElementDetails (ParaID, GradeID, MinValue, `MaxValue`, SetDefault) VALUES (ParaID, GradeID, MinValue, `MaxValue`, SetDefault)
      ON DUPLICATE KEY UPDATE MinValue = VALUES(MinValue), `MaxValue` = VALUES(`MaxValue`), SetDefault = VALUES(SetDefault);
    SET ResultId = '1', OutParaID = ParaID, OutParaTable = 'tbElementDetails';
  ELSEIF flag = 2 THEN  -- take a para off a grade row
    DELETE e FROM tbElementDetails e WHERE e.ParaID = ParaID AND e.GradeID = GradeID;
    SET ResultId = IF(ROW_COUNT() > 0, '0', '1');
  END IF;
END //

DELIMITER ;

-- Specifications and paras are kept elsewhere in the application; a few to work with.
INSERT INTO tbSpecification (SpecNm, SpecDescription) VALUES
  ('IS 2062', 'Hot rolled structural steel'),
  ('ASTM A106', 'Seamless carbon steel pipe');
INSERT INTO tbTestCategory (TestCatNm, TestCatDescription, Quantity) VALUES
  ('Chemical', 'Chemical composition', 2),
  ('Mechanical', 'Mechanical properties', 2);
INSERT INTO tbTestTypeMaster (TestCatID, TestTypeNm, TestTypeDescription, Observation) VALUES
  (1, 'Ladle Analysis', 'Heat analysis', 1),
  (1, 'Product Analysis', 'Analysis of the product', 1),
  (2, 'Tensile', 'Tensile test', 1),
  (2, 'Bend', 'Bend test', 0);
INSERT INTO tbParaMaster (TestTypeID, ParaNm, ParaDataType) VALUES
  (1, 'Carbon %', 1), (1, 'Manganese %', 1), (1, 'Sulphur %', 1),
  (2, 'Carbon %', 1), (2, 'Phosphorus %', 1),
  (3, 'Yield Strength MPa', 1), (3, 'Tensile Strength MPa', 1), (3, 'Elongation %', 1), (3, 'Fracture', 2),
  (4, 'Bend Result', 2);
INSERT INTO tbGradeMaster (SpecID, TestTypeID, GradeCode, GradeDescription) VALUES
  (1, 1, 'E250', 'Grade E250 A'), (1, 3, 'E250', 'Grade E250 A');
INSERT INTO tbElementDetails (ParaID, GradeID, MinValue, `MaxValue`, SetDefault) VALUES
  (1, 1, 0, 0.23, 1), (2, 1, 0, 1.50, 1), (6, 2, 250, 0, 1), (7, 2, 410, 0, 1);
