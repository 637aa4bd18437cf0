-- Views of api/QUAVABEX over the tables of several areas (created after all of them)

-- 公司的货品（启用价格的货品）带品牌、颜色、类别的名称；款号、材质、图片本库没有，为 NULL
CREATE VIEW vwSD_MaterialBasManerage AS
SELECT p.CompanyID, m.MaterialID, m.MaterialCode, m.CardID, d.CardName, m.ColorID, c.ColorName, k.KindName,
       NULL AS styleCode, NULL AS Texture, NULL AS PictureCode
FROM   SD_Mat_MaterialParam p
       INNER JOIN SD_Mat_Material m ON p.MaterialID = m.MaterialID
       LEFT JOIN SD_Mat_Card d ON m.CardID = d.CardID
       LEFT JOIN SD_Mat_Color c ON m.ColorID = c.ColorID
       LEFT JOIN SD_Mat_Kind k ON m.KindID = k.KindID;
GO

-- 各公司的部门（db/60_fai.sql 的 Bas_DepartMent）
CREATE VIEW vwHR_Bas_AllDepartMent AS
SELECT CompanyID, Lan, DepartMentID, DepartMentCode, DepartMentName
FROM   Bas_DepartMent;
GO
