-- Sample point bank DIYSample: the stand-in vendor point bank (stubs/PointBankServer) on port 8090.
-- RequestBody_Password and the RequestHeader value are AES-encrypted with the key in src/App.config.
DELETE FROM DIYPointBank WHERE PointBankName = 'DIYSample';

INSERT INTO DIYPointBank (PointBankName, PointBankAddress, AuthenticationRequired, CertificateRequired)
VALUES ('DIYSample', 'http://127.0.0.1:8090/PointBank', TRUE, FALSE);

INSERT INTO DIYPointBankAttributes (DIYPointBankId, AttributeName, AttributeCode, Value)
SELECT b.DIYPointBankId, a.AttributeName, a.AttributeName, a.Value
FROM DIYPointBank b,
     (SELECT 'PointBalanceServiceId' AS AttributeName, '501' AS Value
      UNION ALL SELECT 'AccountInfoServiceId', '502'
      UNION ALL SELECT 'RedeemPointsServiceId', '503'
      UNION ALL SELECT 'ReturnPointsServiceId', '504'
      UNION ALL SELECT 'IsSecureHttp', 'false'
      UNION ALL SELECT 'HasRequestHeaders', 'false'
      UNION ALL SELECT 'RequestHeader', 'ApiKey|JTHX+bADdQv49To+TvyP5w=='
      UNION ALL SELECT 'RequestBody_UserName', 'diyclient'
      UNION ALL SELECT 'RequestBody_Password', 'SniOy1axnm9VL16jZEHJ7A=='
      UNION ALL SELECT 'Cert_SubjectName', 'DIYSample Client') a
WHERE b.PointBankName = 'DIYSample';
