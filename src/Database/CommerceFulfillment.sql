-- The point bank configuration that DIYPointBankSOAP reads: the two tables and the procedures it calls.

CREATE TABLE IF NOT EXISTS DIYPointBank (
    DIYPointBankId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PointBankName VARCHAR(100) NOT NULL UNIQUE,
    PointBankAddress VARCHAR(500) NOT NULL,
    AuthenticationRequired BOOLEAN NOT NULL DEFAULT FALSE,
    CertificateRequired BOOLEAN NOT NULL DEFAULT FALSE
);

CREATE TABLE IF NOT EXISTS DIYPointBankAttributes (
    DIYPointBankId INT NOT NULL,
    AttributeName VARCHAR(100) NOT NULL,
    AttributeCode VARCHAR(100) NULL,
    Value VARCHAR(1000) NULL,
    FOREIGN KEY (DIYPointBankId) REFERENCES DIYPointBank (DIYPointBankId) ON DELETE CASCADE
);

-- Each parameter is named as the filter the plug-in passes; the columns are qualified so that they are not read as the parameter.
DELIMITER //

CREATE OR REPLACE PROCEDURE DIYPointBank_List(IN PointBankName VARCHAR(100))
BEGIN
    SELECT b.DIYPointBankId, b.PointBankName, b.PointBankAddress, b.AuthenticationRequired, b.CertificateRequired
    FROM DIYPointBank b
    WHERE b.PointBankName = PointBankName;
END //

CREATE OR REPLACE PROCEDURE DIYPointBankAttributes_List(IN DIYPointBankId INT)
BEGIN
    SELECT a.DIYPointBankId, a.AttributeName, a.AttributeCode, a.Value
    FROM DIYPointBankAttributes a
    WHERE a.DIYPointBankId = DIYPointBankId;
END //

DELIMITER ;
