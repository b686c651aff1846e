-- Куб Dashboard (заменитель Analysis Services, stubs/Microsoft.AnalysisServices.AdomdClient/Dashboard.cube):
-- таблица причин возврата и строки, связывающие псевдонимы группировок и фильтров отчётов с иерархиями куба.

-- Причины возврата (модель 005 CauseReturn; ent_ReturnGoods.causeReturn_id).
CREATE TABLE `ent_CauseReturn` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` VARCHAR(200) NOT NULL,
    PRIMARY KEY (`id`)
);

-- Категории группировок (rpt_Dimension.dimensionCategory_id).
INSERT INTO `rpt_DimensionCategory` (`id`, `Name`) VALUES
    (1, 'Номенклатура'),
    (2, 'Контрагенты'),
    (3, 'Документы');

-- Псевдоним группировки или фильтра (value) -> иерархия куба (olapDimension). Иерархии с
-- isTransferNameToServer = 1 имеют ключом имя (фильтр передаёт имена, права доступа - тоже имена),
-- остальные - код; "...Id" - группировки классификаций BCG (подпись - код).
INSERT INTO `rpt_Dimension` (`name`, `value`, `isLarge`, `dimensionCategory_id`, `isTransferNameToServer`, `olapDimension`, `isGroup`) VALUES
    ('Бренд', 'Good_brend', 0, 1, 1, '[Ent Goods].[Ent Brends - Name]', 1),
    ('Группа НМК', 'Good_GroupNMK', 0, 1, 1, '[Ent Goods].[Ent Group NMK - Name]', 1),
    ('Подгруппа НМК', 'Good_subGroupNMK', 0, 1, 1, '[Ent Goods].[Ent Subgroup NMK - Name]', 1),
    ('БКГ', 'Good_BKG', 0, 1, 1, '[Ent Goods].[Ent BKG - Name]', 1),
    ('Вид упаковки', 'Good_kindPacking', 0, 1, 1, '[Ent Goods].[Ent Kind Packing - Name]', 1),
    ('Номенклатура', 'Good_name', 1, 1, 1, '[Ent Goods].[Good - Name]', 1),
    ('Вид номенклатуры', 'Goods_Type', 0, 1, 1, '[Ent Goods].[Goods Type Name]', 1),
    ('Бренд (код)', 'Good_brendId', 0, 1, 0, '[Ent Goods].[Ent Brends - Id]', 0),
    ('Вид номенклатуры (код)', 'Goods_TypeId', 0, 1, 0, '[Ent Goods].[Goods Type - Id]', 0),
    ('Вид упаковки (код)', 'Good_kindPackingId', 0, 1, 0, '[Ent Goods].[Ent Kind Packing - Id]', 0),
    ('Номенклатура (код)', 'Good_nameId', 0, 1, 0, '[Ent Goods].[Good - Id]', 0),
    ('Контрагент', 'Contact_name', 1, 2, 1, '[Ent Contacts].[Contact - Name]', 1),
    ('Первый уровень', 'Contact_FirstLevel', 0, 2, 1, '[Ent Contacts].[Ent FirstLevels - Name]', 1),
    ('Второй уровень', 'Contact_SecondLevel', 0, 2, 1, '[Ent Contacts].[Ent SecondLevels - Name]', 1),
    ('Третий уровень', 'Contact_ThirdLevel', 0, 2, 1, '[Ent Contacts].[Ent ThirdLevels - Name]', 1),
    ('Старший менеджер', 'Contact_MainManager', 0, 2, 1, '[Ent Contacts].[Ent MainManagers - Name]', 1),
    ('Торговый представитель', 'Contact_Manager', 0, 2, 1, '[Ent Contacts].[Ent Employe - Name]', 1),
    ('Регион', 'Contact_Region', 0, 2, 1, '[Ent Contacts].[Ent Regions - Name]', 1),
    ('Категория контрагента', 'Contact_Category', 0, 2, 1, '[Ent Contacts].[Category - Name]', 1),
    ('Группа контрагентов', 'Contact_Group', 0, 2, 1, '[Ent Contacts].[Contact Group]', 1),
    ('Регион (код)', 'Contact_RegionId', 0, 2, 0, '[Ent Contacts].[Ent Regions - Id]', 0),
    ('Отгрузка', 'Delivery_name', 1, 3, 0, '[Ent Delivery].[Delivery - Name]', 1);

-- Группировки отчетов OLAP (ReportSettingsMngr: groupingField): группы настроек показателей продаж (1), отчета по
-- периодам (2) и анализа по периодам (9) - все измерения-группы.
INSERT INTO `rpt_ReportSetting` (`dimension_id`, `userSettingsGroup_id`)
SELECT d.`id`, g.`id` FROM `rpt_Dimension` d CROSS JOIN `dsh_UserSettingsGroup` g WHERE d.`isGroup` = 1 AND g.`id` IN (1, 2, 9);

-- Иерархии прав доступа к данным (id - из 004 MdxHierarchies и 003 MdxSecurityProvider; mdxName - псевдоним выше).
INSERT INTO `mdxHierarchy` (`id`, `name`, `mdxName`, `group_id`, `isUniqueInGroup`, `isEmployeeHierarhy`, `position_id`, `isFilter`, `isRegion`) VALUES
    (3, 'Группа НМК', 'Good_GroupNMK', NULL, 0, 0, NULL, 1, 0),
    (6, 'Номенклатура', 'Good_name', NULL, 0, 0, NULL, 1, 0),
    (7, 'Первый уровень', 'Contact_FirstLevel', NULL, 0, 1, NULL, 1, 0),
    (8, 'Старший менеджер', 'Contact_MainManager', NULL, 0, 1, NULL, 1, 0),
    (9, 'Торговый представитель', 'Contact_Manager', NULL, 0, 1, NULL, 1, 0),
    (10, 'Регион', 'Contact_Region', NULL, 0, 0, NULL, 1, 1),
    (13, 'Группа контрагентов', 'Contact_Group', NULL, 0, 0, NULL, 1, 0),
    (14, 'Второй уровень', 'Contact_SecondLevel', NULL, 0, 1, NULL, 1, 0),
    (15, 'Третий уровень', 'Contact_ThirdLevel', NULL, 0, 1, NULL, 1, 0);
