-- Схема базы dbo (MariaDB, sql_mode=MSSQL, utf8mb4) вместо базы SQL Server.
-- 1. Таблицы 61 DbSet контекста DashboardDB: имена из [Table]/соглашений EF, ключи и связи из OnModelCreating.
SET FOREIGN_KEY_CHECKS = 0;

CREATE TABLE `bcg_InitialData` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `indicator_id` INT NULL,
    `classification_id` INT NOT NULL,
    `BeginPeriodDate` DATETIME(3) NOT NULL,
    `EndPeriodDate` DATETIME(3) NOT NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    `GrowthForMatrixThreshold` DECIMAL(18,2) NOT NULL,
    `PartForMatrixThreshold` DECIMAL(18,2) NOT NULL,
    `UserName` LONGTEXT NULL,
    `DifficultChildrenComment` LONGTEXT NULL,
    `StarsComment` LONGTEXT NULL,
    `CowsComment` LONGTEXT NULL,
    `DogsComment` LONGTEXT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`indicator_id`) REFERENCES `rpt_ByPeriods_Indicators` (`id`)
);

CREATE TABLE `bcg_InitialDataDetails` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `initialData_id` INT NOT NULL,
    `classificationType` INT NOT NULL,
    `IndicatorValue` DECIMAL(18,2) NULL,
    `GrowthTempo` DECIMAL(18,2) NULL,
    `MarketVolume` DECIMAL(18,2) NULL,
    `PartInSegment` DECIMAL(18,2) NULL,
    `MainConcurentMarketPart` DECIMAL(18,2) NULL,
    `Checked` BOOLEAN NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`initialData_id`) REFERENCES `bcg_InitialData` (`id`) ON DELETE CASCADE
);

CREATE TABLE `ConfigurationValues` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `hst_datetime` DATETIME(3) NOT NULL,
    `field` INT NOT NULL,
    `value` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `dsh_Employee` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `surname` LONGTEXT NOT NULL,
    `name` LONGTEXT NOT NULL,
    `patron` LONGTEXT NULL,
    `userName` LONGTEXT NULL,
    `position_id` INT NOT NULL,
    `endDate` DATETIME(3) NULL,
    `parent_id` INT NULL,
    `treeKey` LONGTEXT NULL,
    `isVisible` BOOLEAN NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`parent_id`) REFERENCES `dsh_Employee` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`position_id`) REFERENCES `dsh_Position` (`id`)
);

CREATE TABLE `dsh_ExcelSaveHistory` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `user_Name` LONGTEXT NULL,
    `fileName` LONGTEXT NULL,
    `ReportName` LONGTEXT NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    `filters` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `dsh_Module` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` VARCHAR(150) NOT NULL,
    `parent_id` INT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`parent_id`) REFERENCES `dsh_Module` (`id`)
);

CREATE TABLE `dsh_ModulesRight` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `role` VARCHAR(50) NOT NULL,
    `module_id` INT NOT NULL,
    `right` INT NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`module_id`) REFERENCES `dsh_Module` (`id`) ON DELETE CASCADE
);

CREATE TABLE `dsh_Position` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` VARCHAR(150) NOT NULL,
    `shortName` VARCHAR(150) NULL,
    `parent_id` INT NULL,
    `treeKey` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `dsh_RelatedUserNames` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `UserName` VARCHAR(256) NOT NULL,
    `PasswordHash` LONGTEXT NOT NULL,
    `MainUserName` VARCHAR(256) NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `dsh_Salary` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `employee_id` INT NOT NULL,
    `month` DATETIME(3) NOT NULL,
    `staticPart` DECIMAL(18,2) NOT NULL,
    `bonusPart` DECIMAL(18,2) NOT NULL,
    `bonusPartCalculates` DECIMAL(18,2) NOT NULL,
    `finesAndRewardSum` DECIMAL(18,2) NOT NULL,
    `finesSum` DECIMAL(18,2) NOT NULL,
    `rewardSum` DECIMAL(18,2) NOT NULL,
    `amount` DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`employee_id`) REFERENCES `dsh_Employee` (`id`) ON DELETE CASCADE
);

CREATE TABLE `dsh_SalaryFines` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `salary_id` INT NOT NULL,
    `fineName` LONGTEXT NULL,
    `fineValue` DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`salary_id`) REFERENCES `dsh_Salary` (`id`) ON DELETE CASCADE
);

CREATE TABLE `dsh_SalaryIndicatorParametrs` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `indicator_id` INT NOT NULL,
    `salary_id` INT NOT NULL,
    `payedMax` DECIMAL(18,2) NOT NULL,
    `toLower` BOOLEAN NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`indicator_id`) REFERENCES `rpt_ByPeriods_Indicators` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`salary_id`) REFERENCES `dsh_Salary` (`id`) ON DELETE CASCADE
);

CREATE TABLE `dsh_Task` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `CreationDate` DATETIME(3) NOT NULL,
    `DoneDate` DATETIME(3) NULL,
    `Theme` VARCHAR(500) NOT NULL,
    `target_id` INT NULL,
    `employeeFrom_id` INT NULL,
    `employeeTo_id` INT NULL,
    `TaskState_id` INT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`TaskState_id`) REFERENCES `dsh_TaskState` (`id`),
    FOREIGN KEY (`employeeFrom_id`) REFERENCES `dsh_Employee` (`id`),
    FOREIGN KEY (`employeeTo_id`) REFERENCES `dsh_Employee` (`id`)
);

CREATE TABLE `dsh_TaskFile` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `taskPost_id` INT NOT NULL,
    `FileContent` LONGBLOB NULL,
    `Name` LONGTEXT NULL,
    `Type` LONGTEXT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`taskPost_id`) REFERENCES `dsh_TaskPost` (`id`) ON DELETE CASCADE
);

CREATE TABLE `dsh_TaskPost` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `PlannedDate` DATETIME(3) NOT NULL,
    `CreationDate` DATETIME(3) NOT NULL,
    `Body` VARCHAR(800) NULL,
    `employeFrom_id` INT NULL,
    `taskState_id` INT NOT NULL,
    `task_id` INT NOT NULL,
    `IsLastPost` BOOLEAN NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`employeFrom_id`) REFERENCES `dsh_Employee` (`id`),
    FOREIGN KEY (`taskState_id`) REFERENCES `dsh_TaskState` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`task_id`) REFERENCES `dsh_Task` (`id`) ON DELETE CASCADE
);

CREATE TABLE `dsh_TaskState` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` LONGTEXT NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `dsh_UserSettingsGroup` (
    `id` INT NOT NULL,
    `Name` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_BasicMaterial` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `Name` LONGTEXT NULL,
    `IndexNumber` INT NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_BasicMaterialPrice` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `basicMaterial_id` INT NOT NULL,
    `basicMaterialPriceType_id` INT NOT NULL,
    `CreatedDate` DATETIME(3) NOT NULL,
    `ApplyDate` DATETIME(3) NULL,
    `Price` DECIMAL(18,2) NOT NULL,
    `employee_id` INT NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`basicMaterialPriceType_id`) REFERENCES `ent_BasicMaterialPriceType` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`basicMaterial_id`) REFERENCES `ent_BasicMaterial` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`employee_id`) REFERENCES `dsh_Employee` (`id`) ON DELETE CASCADE
);

CREATE TABLE `ent_BasicMaterialPriceType` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `Name` LONGTEXT NULL,
    `ShortName` LONGTEXT NULL,
    `UpdateInterval` LONGTEXT NULL,
    `Color` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_Brends` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `guid` CHAR(36) NOT NULL,
    `key` LONGTEXT NULL,
    `name` LONGTEXT NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    `user1c` LONGTEXT NULL,
    `isDeleted` BOOLEAN NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_ContactCategory` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `guid` CHAR(36) NOT NULL,
    `name` LONGTEXT NOT NULL,
    `key` VARCHAR(20) NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    `user1c` LONGTEXT NULL,
    `isDeleted` BOOLEAN NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_ContactGroups` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `key` VARCHAR(20) NULL,
    `guid` CHAR(36) NOT NULL,
    `name` VARCHAR(100) NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    `user1c` VARCHAR(50) NULL,
    `isDeleted` BOOLEAN NOT NULL,
    `treeKey` VARCHAR(100) NULL,
    `parent_id` INT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_Contacts` (
    `id_contact` INT NOT NULL AUTO_INCREMENT,
    `FirstVisit` DATETIME(3) NULL,
    `DateOfBirth` DATETIME(3) NULL,
    `DateIn` DATETIME(3) NULL,
    `MaritalStatus` BOOLEAN NULL,
    `City` LONGTEXT NULL,
    `PhoneNumber` LONGTEXT NULL,
    `sales` VARCHAR(20) NULL,
    `contactKey` VARCHAR(20) NULL,
    `name` VARCHAR(100) NOT NULL,
    `fullName` VARCHAR(250) NULL,
    `isReport` BOOLEAN NULL,
    `firstLevel_id` INT NULL,
    `secondLevel_id` INT NULL,
    `email` LONGTEXT NULL,
    `thirdLevel_id` INT NULL,
    `mainManager_id` INT NULL,
    `employe_id` INT NULL,
    `region_id` INT NULL,
    `binaryGuid` LONGBLOB NULL,
    `dayLimit` INT NOT NULL DEFAULT 0,
    `limitSum` DECIMAL(18,2) NOT NULL DEFAULT 0,
    `category_id` INT NULL,
    `group_id` INT NULL,
    PRIMARY KEY (`id_contact`)
);

CREATE TABLE `ent_CorrectData` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `DetectionDate` DATETIME(3) NOT NULL,
    `type_id` INT NOT NULL,
    `Comment` LONGTEXT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`type_id`) REFERENCES `ent_CorrectDataType` (`id`) ON DELETE CASCADE
);

CREATE TABLE `ent_CorrectDataType` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `Name` LONGTEXT NULL,
    `System` LONGTEXT NULL,
    `Destination` LONGTEXT NULL,
    `Description` LONGTEXT NULL,
    `idName` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_Delivery` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `dateOpen` DATETIME(3) NOT NULL,
    `dateClose` DATETIME(3) NOT NULL,
    `cashCheckNumber` LONGTEXT NULL,
    `boardNumber` LONGTEXT NULL,
    `oficiant` LONGTEXT NULL,
    `contact_id` INT NULL,
    `key` LONGTEXT NULL,
    `isDeleted` BOOLEAN NOT NULL DEFAULT 0,
    `date` DATE NULL,
    `sumAll` DECIMAL(18,2) NOT NULL DEFAULT 0,
    `grossWeight` DECIMAL(18,3) NOT NULL DEFAULT 0,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_DeliveryDetails` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `good_id` INT NOT NULL,
    `delivery_id` INT NOT NULL,
    `sumBeforeDiscount` DECIMAL(18,2) NOT NULL,
    `sumAfterDiscount` DECIMAL(18,2) NOT NULL,
    `sumPrice` DECIMAL(18,2) NOT NULL DEFAULT 0,
    `weight` DECIMAL(18,3) NOT NULL DEFAULT 0,
    `amount` DECIMAL(18,3) NOT NULL DEFAULT 0,
    `price` DECIMAL(18,2) NOT NULL DEFAULT 0,
    `count` INT NOT NULL DEFAULT 0,
    `cost` DECIMAL(18,2) NOT NULL DEFAULT 0,
    `costPlan` DECIMAL(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_Employe` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_FirstLevels` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_GoodGroup` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `Name` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_Goods` (
    `id_good` INT NOT NULL AUTO_INCREMENT,
    `guid` CHAR(36) NULL,
    `goodKey` VARCHAR(20) NULL,
    `parentId` INT NULL,
    `name` VARCHAR(100) NULL,
    `fullName` VARCHAR(250) NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    `comment` VARCHAR(500) NULL,
    `isGroup` BOOLEAN NOT NULL,
    `user1c` VARCHAR(50) NULL,
    `Price` DECIMAL(18,2) NOT NULL,
    `isDeleted` BOOLEAN NULL,
    `treeKey` VARCHAR(100) NULL,
    `BKG_id` INT NULL,
    `groupNMK_id` INT NULL,
    `subgroupNMK_id` INT NULL,
    `brend_id` INT NULL,
    `kindPacking_id` INT NULL,
    `binaryGuid` LONGBLOB NULL,
    `goodsType_id` INT NULL,
    PRIMARY KEY (`id_good`),
    FOREIGN KEY (`groupNMK_id`) REFERENCES `ent_GroupNMK` (`id`)
);

CREATE TABLE `ent_GoodsInGroup` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `good_id` INT NOT NULL,
    `goodGroup_id` INT NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_GoodsType` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` VARCHAR(250) NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_GroupNMK` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `guid` CHAR(36) NULL,
    `name` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_ImportLog` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `importGuid` CHAR(36) NULL,
    `guid` CHAR(36) NULL,
    `message` LONGTEXT NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_KindPacking` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `guid` CHAR(36) NULL,
    `name` VARCHAR(50) NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_MainManagers` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_Plan` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `hst_datetime` DATETIME(3) NOT NULL,
    `month` DATE NOT NULL,
    `sum` DECIMAL(18,2) NULL,
    `weight` DECIMAL(18,2) NULL,
    `profit` DECIMAL(18,2) NULL,
    `margin` DECIMAL(18,2) NULL,
    `region_id` INT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_PriceGoods` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `guid` CHAR(36) NOT NULL,
    `key` LONGTEXT NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    `date` DATETIME(3) NOT NULL,
    `user1C` LONGTEXT NULL,
    `isDeleted` BOOLEAN NULL,
    `binaryGuid` LONGBLOB NULL,
    `priceType_id` INT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_PriceGoodsDetails` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `priceGoods_id` INT NOT NULL,
    `good_id` INT NOT NULL,
    `price` DECIMAL(18,2) NOT NULL,
    `recNum` INT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`good_id`) REFERENCES `ent_Goods` (`id_good`) ON DELETE CASCADE,
    FOREIGN KEY (`priceGoods_id`) REFERENCES `ent_PriceGoods` (`id`) ON DELETE CASCADE
);

CREATE TABLE `ent_Regions` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `guid` CHAR(36) NOT NULL,
    `key` LONGTEXT NULL,
    `name` LONGTEXT NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    `user1c` LONGTEXT NULL,
    `isDeleted` BOOLEAN NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `ent_SalesPlans` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `indicator_id` INT NOT NULL,
    `employee_id` INT NOT NULL,
    `month` DATETIME(3) NOT NULL,
    `plan` DECIMAL(15,2) NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`employee_id`) REFERENCES `dsh_Employee` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`indicator_id`) REFERENCES `rpt_ByPeriods_Indicators` (`id`) ON DELETE CASCADE
);

CREATE TABLE `kpi_ApprovalStatus` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `kpi_ApproveHistory` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `hst_datetime` DATETIME(3) NOT NULL,
    `employee_id` INT NOT NULL,
    `employeeVariantsByMonth_id` INT NOT NULL,
    `approvalStatus_id` INT NOT NULL,
    `approve` BOOLEAN NOT NULL,
    `comment` LONGTEXT NULL,
    `requestEmployee_id` INT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`approvalStatus_id`) REFERENCES `kpi_ApprovalStatus` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`employeeVariantsByMonth_id`) REFERENCES `kpi_EmployeeVariantsByMonth` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`employee_id`) REFERENCES `dsh_Employee` (`id`) ON DELETE CASCADE
);

CREATE TABLE `kpi_EmployeeVariantsByMonth` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `employee_id` INT NOT NULL,
    `month` DATETIME(3) NOT NULL,
    `variant_id` INT NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`employee_id`) REFERENCES `dsh_Employee` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`variant_id`) REFERENCES `kpi_Variant` (`id`) ON DELETE CASCADE
);

CREATE TABLE `kpi_Matrix` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `month` DATETIME(3) NOT NULL,
    `indicator_id` INT NOT NULL,
    `variant_id` INT NOT NULL,
    `value` DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`indicator_id`) REFERENCES `rpt_ByPeriods_Indicators` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`variant_id`) REFERENCES `kpi_Variant` (`id`) ON DELETE CASCADE
);

CREATE TABLE `kpi_Variant` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` LONGTEXT NOT NULL,
    `description` LONGTEXT NULL,
    `position_id` INT NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`position_id`) REFERENCES `dsh_Position` (`id`)
);

CREATE TABLE `mdxFilter` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `userName` LONGTEXT NULL,
    `hierarchyValueId` INT NOT NULL,
    `hierarchyId` INT NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `mdxHierarchy` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` LONGTEXT NULL,
    `mdxName` LONGTEXT NULL,
    `group_id` INT NULL,
    `isUniqueInGroup` BOOLEAN NOT NULL,
    `isEmployeeHierarhy` BOOLEAN NOT NULL,
    `position_id` INT NULL,
    `isFilter` BOOLEAN NOT NULL,
    `isRegion` BOOLEAN NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`position_id`) REFERENCES `dsh_Position` (`id`)
);

CREATE TABLE `pln_KSPlans` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `indicator_id` INT NOT NULL,
    `good_id` INT NOT NULL,
    `region_id` INT NOT NULL,
    `month` DATETIME(3) NOT NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    `plan` DECIMAL(18,2) NOT NULL,
    `userName` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `RevisionHistory` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `user_Name` LONGTEXT NULL,
    `placeChange` LONGTEXT NULL,
    `typeChange` INT NOT NULL,
    `changes` LONGTEXT NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `RoleIndicator` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `indicator_id` INT NOT NULL,
    `roleGuid` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `rpt_ByPeriods_Indicators` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` LONGTEXT NULL,
    `aggregateType` LONGTEXT NULL,
    `measureName` LONGTEXT NULL,
    `measureNameFromPlans` LONGTEXT NULL,
    `description` LONGTEXT NULL,
    `bkgName` LONGTEXT NULL,
    `isTestReport` BOOLEAN NOT NULL,
    `kategory_id` INT NOT NULL,
    `goodsType_id` INT NULL,
    `isOnlyReport` BOOLEAN NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `rpt_Dimension` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `name` LONGTEXT NULL,
    `value` LONGTEXT NULL,
    `isLarge` BOOLEAN NOT NULL,
    `dimensionCategory_id` INT NOT NULL,
    `isTransferNameToServer` BOOLEAN NOT NULL,
    `olapDimension` LONGTEXT NULL,
    `isGroup` BOOLEAN NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`dimensionCategory_id`) REFERENCES `rpt_DimensionCategory` (`id`) ON DELETE CASCADE
);

CREATE TABLE `rpt_DimensionCategory` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `Name` LONGTEXT NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `rpt_ReportSetting` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `dimension_id` INT NOT NULL,
    `userSettingsGroup_id` INT NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `tst_CalculateData` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `checkDate` DATETIME(3) NOT NULL,
    `period` DATE NOT NULL,
    `indicator_id` INT NOT NULL,
    `source_id` INT NOT NULL,
    `value` DECIMAL(18,2) NOT NULL,
    `difference` DECIMAL(18,2) NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`indicator_id`) REFERENCES `rpt_ByPeriods_Indicators` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`source_id`) REFERENCES `tst_Source` (`id`) ON DELETE CASCADE
);

CREATE TABLE `tst_CalculateDataByContacts` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `checkDate` DATETIME(3) NOT NULL,
    `period` DATE NOT NULL,
    `indicator_id` INT NOT NULL,
    `contact_id` INT NOT NULL,
    `source_id` INT NOT NULL,
    `value` DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (`id`),
    FOREIGN KEY (`indicator_id`) REFERENCES `rpt_ByPeriods_Indicators` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`source_id`) REFERENCES `tst_Source` (`id`) ON DELETE CASCADE
);

CREATE TABLE `tst_Kategory` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `Name` LONGTEXT NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `tst_Source` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `Name` LONGTEXT NULL,
    PRIMARY KEY (`id`)
);

-- 2. Таблицы, которые читает данный SQL и не отображает ни одна модель (колонки - из текстов запросов).
-- Продажи по контакту за день (Source1C, процедуры отчётов продаж).
CREATE TABLE `rep_SumWeightByDay` (
    `contact_id` INT NULL,
    `period` DATE NOT NULL,
    `sum` DECIMAL(18,2) NOT NULL DEFAULT 0,
    `planSum` DECIMAL(18,2) NOT NULL DEFAULT 0,
    `weight` DECIMAL(18,3) NOT NULL DEFAULT 0,
    `delCount` INT NOT NULL DEFAULT 0,
    `count` INT NOT NULL DEFAULT 0,
    KEY (`period`, `contact_id`)
);

-- Задолженность контакта на дату.
CREATE TABLE `tst_DebitoreByContacts` (
    `contactId` INT NOT NULL,
    `period` DATE NOT NULL,
    `dolgEnd` DECIMAL(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (`period`, `contactId`)
);

-- Просроченная задолженность контакта на дату.
CREATE TABLE `tst_PastDueAccountsByContacts` (
    `contactId` INT NOT NULL,
    `period` DATE NOT NULL,
    `overallDebt` DECIMAL(18,2) NOT NULL DEFAULT 0,
    `from8` DECIMAL(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (`period`, `contactId`)
);

-- Возвраты товара.
CREATE TABLE `ent_ReturnGoods` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `contact_id` INT NULL,
    `isDeleted` BOOLEAN NOT NULL DEFAULT 0,
    `date` DATE NOT NULL,
    `sumAll` DECIMAL(18,2) NOT NULL DEFAULT 0,
    `causeReturn_id` INT NULL,
    PRIMARY KEY (`id`)
);

-- Документы, загруженные для куба (ent_type = 2 - возврат).
CREATE TABLE `olap_Delivery` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `contact_id` INT NULL,
    `ent_type` INT NOT NULL,
    `date` DATE NOT NULL,
    PRIMARY KEY (`id`)
);

-- Дебиторская задолженность по документам отгрузки: долг sumDebt по документу key от date,
-- погашенный dateCompensation (NULL - не погашен). Её читают процедуры отчётов по ДЗ.
CREATE TABLE `ent_Debitore` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `key` VARCHAR(50) NOT NULL,
    `contact_id` INT NOT NULL,
    `date` DATE NOT NULL,
    `dateCompensation` DATE NULL,
    `sumDebt` DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (`id`),
    KEY (`contact_id`)
);

-- Производственный календарь (правило - в lib/SystemExt/DateTimeExt.cs; строки - в 03_rows.sql).
CREATE TABLE `ProductionDates` (
    `date` DATE NOT NULL,
    `yearProd` INT NOT NULL,
    `monthNumberProd` INT NOT NULL,
    `weekNumberProd` INT NOT NULL,
    PRIMARY KEY (`date`),
    KEY (`yearProd`)
);

-- 3. Пользовательские настройки (тексты запросов - 005 Dashboard/DB/UserSettingRepository/Resources.resx);
-- группы настроек - dsh_UserSettingsGroup выше.
CREATE TABLE `dsh_User` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `UserName` VARCHAR(256) NOT NULL,
    PRIMARY KEY (`id`),
    UNIQUE KEY (`UserName`)
);

CREATE TABLE `dsh_UserSetting` (
    `id` INT NOT NULL,
    `SettingName` VARCHAR(256) NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `dsh_UserSettingValue` (
    `id` INT NOT NULL AUTO_INCREMENT,
    `user_id` INT NOT NULL,
    `userSetting_id` INT NOT NULL,
    `userSettingGroup_id` INT NOT NULL,
    `settingValue` LONGTEXT NULL,
    `guid` CHAR(36) NULL,
    `hst_datetime` DATETIME(3) NOT NULL,
    PRIMARY KEY (`id`),
    KEY (`user_id`),
    KEY (`guid`),
    FOREIGN KEY (`user_id`) REFERENCES `dsh_User` (`id`) ON DELETE CASCADE,
    FOREIGN KEY (`userSetting_id`) REFERENCES `dsh_UserSetting` (`id`),
    FOREIGN KEY (`userSettingGroup_id`) REFERENCES `dsh_UserSettingsGroup` (`id`)
);

-- 4. ASP.NET Identity 2 (ApplicationDbContext, строка подключения DefaultConnection).
CREATE TABLE `AspNetUsers` (
    `Id` VARCHAR(128) NOT NULL,
    `Email` VARCHAR(256) NULL,
    `EmailConfirmed` BOOLEAN NOT NULL,
    `PasswordHash` LONGTEXT NULL,
    `SecurityStamp` LONGTEXT NULL,
    `PhoneNumber` LONGTEXT NULL,
    `PhoneNumberConfirmed` BOOLEAN NOT NULL,
    `TwoFactorEnabled` BOOLEAN NOT NULL,
    `LockoutEndDateUtc` DATETIME(3) NULL,
    `LockoutEnabled` BOOLEAN NOT NULL,
    `AccessFailedCount` INT NOT NULL,
    `UserName` VARCHAR(256) NOT NULL,
    PRIMARY KEY (`Id`),
    UNIQUE KEY `UserNameIndex` (`UserName`)
);

CREATE TABLE `AspNetRoles` (
    `Id` VARCHAR(128) NOT NULL,
    `Name` VARCHAR(256) NOT NULL,
    PRIMARY KEY (`Id`),
    UNIQUE KEY `RoleNameIndex` (`Name`)
);

CREATE TABLE `AspNetUserRoles` (
    `UserId` VARCHAR(128) NOT NULL,
    `RoleId` VARCHAR(128) NOT NULL,
    PRIMARY KEY (`UserId`, `RoleId`),
    FOREIGN KEY (`UserId`) REFERENCES `AspNetUsers` (`Id`) ON DELETE CASCADE,
    FOREIGN KEY (`RoleId`) REFERENCES `AspNetRoles` (`Id`) ON DELETE CASCADE
);

CREATE TABLE `AspNetUserClaims` (
    `Id` INT NOT NULL AUTO_INCREMENT,
    `UserId` VARCHAR(128) NOT NULL,
    `ClaimType` LONGTEXT NULL,
    `ClaimValue` LONGTEXT NULL,
    PRIMARY KEY (`Id`),
    FOREIGN KEY (`UserId`) REFERENCES `AspNetUsers` (`Id`) ON DELETE CASCADE
);

CREATE TABLE `AspNetUserLogins` (
    `LoginProvider` VARCHAR(128) NOT NULL,
    `ProviderKey` VARCHAR(128) NOT NULL,
    `UserId` VARCHAR(128) NOT NULL,
    PRIMARY KEY (`LoginProvider`, `ProviderKey`, `UserId`),
    FOREIGN KEY (`UserId`) REFERENCES `AspNetUsers` (`Id`) ON DELETE CASCADE
);
