-- Базовые строки программы проверки расчётов (006): показатели, которые она сверяет (isTestReport = 1,
-- имена - IndicatorStrings, номера - ByPeriodIndicators), и два источника, которые она сравнивает.
INSERT INTO `tst_Kategory` (`id`, `Name`) VALUES
    (1, 'Отгрузки'),
    (2, 'Задолженность'),
    (3, 'Возвраты');

INSERT INTO `rpt_ByPeriods_Indicators` (`id`, `name`, `isTestReport`, `kategory_id`) VALUES
    (2, 'Отгрузка факт, руб', 1, 1),
    (6, 'Отгрузка факт, кг', 1, 1),
    (9, 'Количество сработавших точек, шт', 1, 1),
    (11, 'Количество отгрузок, шт', 1, 1),
    (24, 'Себестоимость, руб', 1, 1),
    (43, 'Себестоимость (плановая), руб', 1, 1),
    (37, 'Задолженность, руб', 1, 2),
    (21, 'Возвраты, руб', 1, 3),
    (40, 'Количество возвратов', 1, 3);

-- Показатели планов КС (KSPlans, импорт из Excel: 2, 6, 25) и план-факта: меры планов КС куба (Dashboard.cube),
-- у 25 и мера факта; isOnlyReport = 0 - для планов.
INSERT INTO `rpt_ByPeriods_Indicators` (`id`, `name`, `isTestReport`, `kategory_id`) VALUES (25, 'Валовая прибыль, руб', 0, 1);
UPDATE `rpt_ByPeriods_Indicators` SET `isOnlyReport` = 0, `measureNameFromPlans` = 'KSPlanSumPrice' WHERE `id` = 2;
UPDATE `rpt_ByPeriods_Indicators` SET `isOnlyReport` = 0, `measureNameFromPlans` = 'KSPlanWeight' WHERE `id` = 6;
UPDATE `rpt_ByPeriods_Indicators` SET `isOnlyReport` = 0, `measureName` = 'grossProfit', `measureNameFromPlans` = 'KSPlanGrossProfit' WHERE `id` = 25;
-- Они же - показатели KPI и мотивации (планы сотрудников): их факт в кубе - по всем видам товара (goodsType_id = 0).
UPDATE `rpt_ByPeriods_Indicators` SET `goodsType_id` = 0 WHERE `id` IN (2, 6, 25);

-- OLAP - источник 6: график сверки (003 TestDataChart) показывает отклонение источника 1 от источника 6.
INSERT INTO `tst_Source` (`id`, `Name`) VALUES
    (1, 'Отчет 1С'),
    (6, 'OLAP');

-- Меры куба этих показателей (measureName: отчёты по OLAP, пузырьковая диаграмма) и их названия в отчёте BCG (bkgName).
UPDATE `rpt_ByPeriods_Indicators` SET `measureName` = 'SumPrice', `bkgName` = 'Отгрузка, руб' WHERE `id` = 2;
UPDATE `rpt_ByPeriods_Indicators` SET `measureName` = 'Weight', `bkgName` = 'Отгрузка, кг' WHERE `id` = 6;
UPDATE `rpt_ByPeriods_Indicators` SET `measureName` = 'DeliveryTT' WHERE `id` = 9;
UPDATE `rpt_ByPeriods_Indicators` SET `measureName` = 'DeliveryCount' WHERE `id` = 11;
UPDATE `rpt_ByPeriods_Indicators` SET `measureName` = 'Cost' WHERE `id` = 24;
UPDATE `rpt_ByPeriods_Indicators` SET `measureName` = 'CostPlan' WHERE `id` = 43;
UPDATE `rpt_ByPeriods_Indicators` SET `measureName` = 'returnSum' WHERE `id` = 21;
-- Агрегат показателей (отчет и анализ по периодам): итог диапазона - сумма периодов, у числа точек - среднее.
UPDATE `rpt_ByPeriods_Indicators` SET `aggregateType` = 'simple' WHERE `id` IN (2, 6, 11, 21, 24, 25, 43);
UPDATE `rpt_ByPeriods_Indicators` SET `aggregateType` = 'average' WHERE `id` = 9;
-- Показатели ролей (RoleIndicator, IndicatorsGetter.ByCurrentUser): каждой роли, кроме администратора, - те, что видит
-- он (с мерой куба).
INSERT INTO `RoleIndicator` (`indicator_id`, `roleGuid`)
SELECT i.`id`, r.`Id` FROM `AspNetRoles` r CROSS JOIN `rpt_ByPeriods_Indicators` i
WHERE r.`Name` <> 'Administrator' AND i.`measureName` IS NOT NULL;
