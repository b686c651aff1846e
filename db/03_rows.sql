-- Базовые строки новой установки. Учётная запись администратора - в 04_admin.sql.
-- Роли (003 Models/DashboardRoles.cs).
INSERT INTO `AspNetRoles` (`Id`, `Name`) VALUES
    (UUID(), 'Administrator'),
    (UUID(), 'Director'),
    (UUID(), 'manager'),
    (UUID(), 'FirstHierarchyLevel'),
    (UUID(), 'SmallAdmin'),
    (UUID(), 'Accountant'),
    (UUID(), 'Financier');

-- Модули прав: контроллеры и именованные права (PermissionHelper.HasAccess); права - маска из четырёх битов.
-- Всем ролям открыто всё, кроме редактирования прав и двух именованных прав - их даёт администратор.
INSERT INTO `dsh_Module` (`id`, `name`, `parent_id`) VALUES
    (1, 'AccessRights', NULL),
    (2, 'AnalizeByPeriodsOLAP', NULL),
    (3, 'BCG', NULL),
    (4, 'BasicMaterial', NULL),
    (5, 'Bubble', NULL),
    (6, 'Contact', NULL),
    (7, 'CorrectData', NULL),
    (8, 'Data', NULL),
    (9, 'Date', NULL),
    (10, 'DebitoreReport', NULL),
    (11, 'DebitoreReportOlap', NULL),
    (12, 'Employees', NULL),
    (13, 'ExcelDocuments', NULL),
    (14, 'Filters', NULL),
    (15, 'GeneralStatement', NULL),
    (16, 'Good', NULL),
    (17, 'GoodGroup', NULL),
    (18, 'HierarchyMenu', NULL),
    (19, 'Home', NULL),
    (20, 'IndicatorsByPeriodRpts', NULL),
    (21, 'KSPlans', NULL),
    (22, 'KSPlansExcelImport', NULL),
    (23, 'KpiVariants', NULL),
    (24, 'MatrixOfKeyPerformanceIndicators', NULL),
    (25, 'Notification', NULL),
    (26, 'Plan', NULL),
    (27, 'PlanFactKS', NULL),
    (28, 'PlanFactReport', NULL),
    (29, 'Positions', NULL),
    (30, 'ReportByPeriodsOLAP', NULL),
    (31, 'RevisionHistory', NULL),
    (32, 'SalesIndicatorReportOLAP', NULL),
    (33, 'SalesPlansKpi', NULL),
    (34, 'SalesSalary', NULL),
    (35, 'Section', NULL),
    (36, 'SharedReport', NULL),
    (37, 'Tasks', NULL),
    (38, 'TestDataChart', NULL),
    (39, 'TestDataReport', NULL),
    (40, 'UserSetting', NULL),
    (41, 'РедактированиеВсехПланов', NULL),
    (42, 'РасчетМотивации', NULL);

INSERT INTO `dsh_ModulesRight` (`role`, `module_id`, `right`)
SELECT r.`Name`, m.`id`, 15 FROM `AspNetRoles` r CROSS JOIN `dsh_Module` m
WHERE r.`Name` = 'Administrator' OR m.`name` NOT IN ('AccessRights', 'РасчетМотивации', 'РедактированиеВсехПланов');

-- Значения настроек (ConfigurationFields): MaxTaskFileSize = 7, байт.
INSERT INTO `ConfigurationValues` (`hst_datetime`, `field`, `value`) VALUES (NOW(), 7, '10485760');

-- Группы пользовательских настроек (005 ModelExt/UserSettingsEnum.cs); виды настроек менеджер настроек добавляет сам.
INSERT INTO `dsh_UserSettingsGroup` (`id`, `Name`) VALUES
    (0, 'DefaultGroup'),
    (1, 'SalesIndicatorReport'),
    (2, 'ReportByPeriod'),
    (3, 'DebitoreReport'),
    (4, 'TestDataReport'),
    (5, 'PlanFactReport'),
    (6, 'Section'),
    (7, 'BubbleChart'),
    (8, 'PlanFactKS'),
    (9, 'AnalizeByPeriod');

-- Состояния задач (005 ModelExt/TaskStates.cs) и статусы согласования KPI (ApprovalStatusEnum.cs).
INSERT INTO `dsh_TaskState` (`id`, `name`) VALUES
    (1, 'Открыта'), (2, 'В работе'), (3, 'Закрыта'), (4, 'Отменена'), (5, 'На закрытии'), (6, 'На удалении');
INSERT INTO `kpi_ApprovalStatus` (`id`, `name`) VALUES
    (1, 'Не отправлено'), (2, 'На согласовании'), (3, 'Не согласовано'), (4, 'Согласовано');

-- Производственный календарь 2001-2050 по правилу lib/SystemExt/DateTimeExt.cs: неделя - 7 дней с понедельника,
-- месяц - 28 дней подряд от 01.01.2001; производственный год - месяцы, начинающиеся в этом календарном году.
SET max_recursive_iterations = 100000;
INSERT INTO `ProductionDates` (`date`, `yearProd`, `monthNumberProd`, `weekNumberProd`)
WITH RECURSIVE days (n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM days WHERE n < DATEDIFF('2050-12-31', '2001-01-01')),
     months AS (SELECT n, n DIV 28 AS m, YEAR(DATE_ADD('2001-01-01', INTERVAL n DIV 28 * 28 DAY)) AS y FROM days)
SELECT DATE_ADD('2001-01-01', INTERVAL n DAY), y,
       m - CEILING(DATEDIFF(MAKEDATE(y, 1), '2001-01-01') / 28) + 1,
       (m - CEILING(DATEDIFF(MAKEDATE(y, 1), '2001-01-01') / 28)) * 4 + n MOD 28 DIV 7 + 1
FROM months;
