-- Хранимые процедуры (MariaDB вместо SQL Server): каждая написана по параметрам своих вызовов и по типу,
-- в который вызывающий код читает строки. Над каждой - её вызов в форме CALL.
-- Параметры названы как у вызывающих (для CommandType.StoredProcedure); столбцы в запросах всегда с псевдонимом
-- таблицы, иначе одноимённый параметр заслонил бы столбец.
DELIMITER //

-- Продажи контактов по интервалам в @period дней от @beginDate (DeliveryInfo: id, groupDate, weight, Sum).
-- CALL dsh_ReportSaleContactsByPeriods(@beginDate, @endDate, @period)
CREATE PROCEDURE dsh_ReportSaleContactsByPeriods(IN beginDate DATETIME, IN endDate DATETIME, IN period VARCHAR(10))
SELECT d.contact_id AS id,
       DATE_ADD(DATE(beginDate), INTERVAL DATEDIFF(d.`date`, beginDate) DIV CAST(period AS SIGNED) * CAST(period AS SIGNED) DAY) AS groupDate,
       SUM(d.grossWeight) AS weight, SUM(d.sumAll) AS `Sum`
FROM ent_Delivery d
WHERE d.isDeleted = 0 AND d.contact_id IS NOT NULL AND d.`date` BETWEEN DATE(beginDate) AND DATE(endDate)
GROUP BY d.contact_id, groupDate
ORDER BY d.contact_id, groupDate //

-- Контакты с отгрузками за период (ContactInfo: id, ContactName, Employe, Supervizer).
-- CALL dsh_ReportContactsByPeriods(@beginDate, @endDate)
CREATE PROCEDURE dsh_ReportContactsByPeriods(IN beginDate DATETIME, IN endDate DATETIME)
SELECT c.id_contact AS id, c.name AS ContactName, e.name AS Employe, m.name AS Supervizer
FROM ent_Contacts c
LEFT JOIN ent_Employe e ON e.id = c.employe_id
LEFT JOIN ent_MainManagers m ON m.id = c.mainManager_id
WHERE EXISTS (SELECT 1 FROM ent_Delivery d WHERE d.contact_id = c.id_contact AND d.isDeleted = 0
              AND d.`date` BETWEEN DATE(beginDate) AND DATE(endDate))
ORDER BY c.name //

-- Торговые представители с отгрузками за период (ContactInfo: id, ContactName, Employe, Supervizer).
-- CALL dsh_ReportEmployesByPeriods(@beginDate, @endDate)
CREATE PROCEDURE dsh_ReportEmployesByPeriods(IN beginDate DATETIME, IN endDate DATETIME)
SELECT e.id AS id, e.name AS ContactName, e.name AS Employe, MAX(m.name) AS Supervizer
FROM ent_Employe e
JOIN ent_Contacts c ON c.employe_id = e.id
JOIN ent_Delivery d ON d.contact_id = c.id_contact AND d.isDeleted = 0 AND d.`date` BETWEEN DATE(beginDate) AND DATE(endDate)
LEFT JOIN ent_MainManagers m ON m.id = c.mainManager_id
GROUP BY e.id, e.name
ORDER BY e.name //

-- Продажи торговых представителей по интервалам в @period дней (DeliveryInfo).
-- CALL dsh_ReportSaleEmployesByPeriods(@beginDate, @endDate, @period)
CREATE PROCEDURE dsh_ReportSaleEmployesByPeriods(IN beginDate DATETIME, IN endDate DATETIME, IN period VARCHAR(10))
SELECT c.employe_id AS id,
       DATE_ADD(DATE(beginDate), INTERVAL DATEDIFF(d.`date`, beginDate) DIV CAST(period AS SIGNED) * CAST(period AS SIGNED) DAY) AS groupDate,
       SUM(d.grossWeight) AS weight, SUM(d.sumAll) AS `Sum`
FROM ent_Delivery d
JOIN ent_Contacts c ON c.id_contact = d.contact_id
WHERE d.isDeleted = 0 AND c.employe_id IS NOT NULL AND d.`date` BETWEEN DATE(beginDate) AND DATE(endDate)
GROUP BY c.employe_id, groupDate
ORDER BY c.employe_id, groupDate //

-- Отгрузки контакта за период (SalesIndicatorsView).
-- CALL dsh_SalesIndicatorContactDeliveries(@beginDate, @endDate, @contact_id)
CREATE PROCEDURE dsh_SalesIndicatorContactDeliveries(IN beginDate DATETIME, IN endDate DATETIME, IN contact_id INT)
SELECT d.id, 'Отгрузка' AS isDelivery, c.name AS Contact, d.grossWeight AS Weight, d.sumAll AS `Sum`, d.`key`,
       d.`date` AS `Date`, 0 AS IsPlan, d.contact_id, 0 AS good_id
FROM ent_Delivery d
JOIN ent_Contacts c ON c.id_contact = d.contact_id
WHERE d.isDeleted = 0 AND d.contact_id = contact_id AND d.`date` BETWEEN DATE(beginDate) AND DATE(endDate) //

-- Отгрузки товара за период (SalesIndicatorsView).
-- CALL dsh_SalesIndicatorNomenclatureDeliveries(@beginDate, @endDate, @good_id)
CREATE PROCEDURE dsh_SalesIndicatorNomenclatureDeliveries(IN beginDate DATETIME, IN endDate DATETIME, IN good_id INT)
SELECT d.id, 'Отгрузка' AS isDelivery, c.name AS Contact, dd.weight AS Weight, dd.sumPrice AS `Sum`, d.`key`,
       d.`date` AS `Date`, 0 AS IsPlan, d.contact_id, dd.good_id
FROM ent_Delivery d
JOIN ent_DeliveryDetails dd ON dd.delivery_id = d.id
JOIN ent_Contacts c ON c.id_contact = d.contact_id
WHERE d.isDeleted = 0 AND dd.good_id = good_id AND d.`date` BETWEEN DATE(beginDate) AND DATE(endDate) //

-- Показатели продаж по контактам за период (SalesIndicatorContactView); день и неделя назад - от @endDate.
-- CALL dsh_SalesIndicatorContacts(@beginDate, @endDate)
CREATE PROCEDURE dsh_SalesIndicatorContacts(IN beginDate DATETIME, IN endDate DATETIME)
SELECT r.contact_id,
       SUM(r.weight) AS Weight, SUM(r.weight) / NULLIF(SUM(r.delCount), 0) AS AvgWeight,
       SUM(r.`sum`) - SUM(r.planSum) AS Profit, SUM(r.planSum) AS PlanSum,
       SUM(CASE WHEN r.period = DATE(endDate) - INTERVAL 1 DAY THEN r.weight END) AS DayBeforeWeight,
       SUM(CASE WHEN r.period = DATE(endDate) - INTERVAL 7 DAY THEN r.weight END) AS WeekBeforeWeight,
       SUM(CASE WHEN r.period = DATE(endDate) - INTERVAL 1 DAY THEN r.`sum` END) AS DayBeforeSum,
       SUM(CASE WHEN r.period = DATE(endDate) - INTERVAL 7 DAY THEN r.`sum` END) AS WeekBeforeSum,
       NULL AS `Plan`, NULL AS Fakt, NULL AS FaktByPlan,
       SUM(r.`sum`) AS `Sum`, SUM(r.`sum`) - SUM(r.planSum) AS ProfitSum,
       SUM(r.`sum`) / NULLIF(SUM(r.delCount), 0) AS AvgSum, NULL AS MMLSum,
       SUM(r.delCount) AS DeliveryCount, SUM(r.`count`) AS CountTT
FROM rep_SumWeightByDay r
WHERE r.contact_id IS NOT NULL AND r.period BETWEEN DATE(beginDate) - INTERVAL 7 DAY AND DATE(endDate)
GROUP BY r.contact_id
HAVING SUM(CASE WHEN r.period >= DATE(beginDate) THEN 1 END) > 0 //

-- Показатели продаж по товарам и регионам за период (SalesIndicatorsNomenclatureView); доли - в процентах.
-- CALL dsh_SalesIndicatorNomenclature(@beginDate, @endDate)
CREATE PROCEDURE dsh_SalesIndicatorNomenclature(IN beginDate DATETIME, IN endDate DATETIME)
SELECT s.good_id, s.region_id, s.Weight, s.Weight / s.DeliveryCount AS AvgWeight,
       s.Weight * 100 / NULLIF(t.Weight, 0) AS ShareInTotalWeight, s.`Sum` * 100 / NULLIF(t.`Sum`, 0) AS ShareInTotalSum,
       0.0 AS Profit, 0.0 AS PlanSum, s.`Sum`, NULL AS ProfitSum, s.`Sum` / s.DeliveryCount AS AvgSum, 0.0 AS MMLSum,
       CAST(CAST(s.DeliveryCount AS CHAR(9)) AS INT) AS DeliveryCount
FROM (SELECT dd.good_id, COALESCE(c.region_id, 0) AS region_id, SUM(dd.weight) AS Weight, SUM(dd.sumPrice) AS `Sum`,
             COUNT(DISTINCT d.id) AS DeliveryCount
      FROM ent_Delivery d
      JOIN ent_DeliveryDetails dd ON dd.delivery_id = d.id
      JOIN ent_Contacts c ON c.id_contact = d.contact_id
      WHERE d.isDeleted = 0 AND d.`date` BETWEEN DATE(beginDate) AND DATE(endDate)
      GROUP BY dd.good_id, COALESCE(c.region_id, 0)) s
CROSS JOIN (SELECT SUM(dd.weight) AS Weight, SUM(dd.sumPrice) AS `Sum`
            FROM ent_Delivery d JOIN ent_DeliveryDetails dd ON dd.delivery_id = d.id
            WHERE d.isDeleted = 0 AND d.`date` BETWEEN DATE(beginDate) AND DATE(endDate)) t //

-- Долг по документам отгрузки на @byDate: просрочка сверх лимита дней контакта и её категория (DelayCategory 1..6).
-- Общая выборка процедур отчёта по дебиторской задолженности.
CREATE PROCEDURE dsh_DebitoreDocuments(IN byDate DATETIME)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS debitore_documents;
    CREATE TEMPORARY TABLE debitore_documents AS
    SELECT x.*, CASE WHEN x.realDebtDays <= 0 THEN 1 WHEN x.realDebtDays <= 7 THEN 2 WHEN x.realDebtDays <= 14 THEN 3
                     WHEN x.realDebtDays <= 21 THEN 4 WHEN x.realDebtDays <= 28 THEN 5 ELSE 6 END AS category
    FROM (SELECT b.`key`, c.name, b.`date`, c.dayLimit, CAST(DATEDIFF(byDate, b.`date`) AS INT) AS debtDays, b.contact_id,
                 c.limitSum AS LimitSum, CAST(DATEDIFF(byDate, b.`date`) - c.dayLimit AS INT) AS realDebtDays, b.sumDebt
          FROM ent_Debitore b
          JOIN ent_Contacts c ON c.id_contact = b.contact_id
          WHERE b.`date` <= DATE(byDate) AND (b.dateCompensation IS NULL OR b.dateCompensation > DATE(byDate))) x;
END //

-- Документы контакта с долгом выбранных категорий (DeliveryWithContact); @categories - номера категорий через запятую.
-- CALL dsh_DeliveryDebitReports(@byDate, @categories, @contact_id)
CREATE PROCEDURE dsh_DeliveryDebitReports(IN byDate DATETIME, IN categories VARCHAR(100), IN contact_id INT)
BEGIN
    CALL dsh_DebitoreDocuments(byDate);
    SELECT b.`key`, b.name, b.`date`, b.dayLimit, b.debtDays, b.contact_id, b.LimitSum, b.realDebtDays, b.category
    FROM debitore_documents b
    WHERE b.contact_id = contact_id AND FIND_IN_SET(b.category, categories) > 0
    ORDER BY b.`date`;
END //

-- Долг контактов по категориям просрочки (ContactGridRow); debtSum - по выбранным категориям.
-- CALL dsh_ContactsDebitReports(@byDate, @categories)
CREATE PROCEDURE dsh_ContactsDebitReports(IN byDate DATETIME, IN categories VARCHAR(100))
BEGIN
    CALL dsh_DebitoreDocuments(byDate);
    SELECT b.contact_id AS id, b.contact_id, b.name, MAX(b.dayLimit) AS dayLimit, MAX(b.LimitSum) AS LimitSum,
           SUM(CASE WHEN b.category = 1 THEN b.sumDebt ELSE 0 END) AS InTime,
           SUM(CASE WHEN b.category = 2 THEN b.sumDebt ELSE 0 END) AS Less8Days,
           SUM(CASE WHEN b.category = 3 THEN b.sumDebt ELSE 0 END) AS for8to14Days,
           SUM(CASE WHEN b.category = 4 THEN b.sumDebt ELSE 0 END) AS for15to21Days,
           SUM(CASE WHEN b.category = 5 THEN b.sumDebt ELSE 0 END) AS for22to28Days,
           SUM(CASE WHEN b.realDebtDays > 100 THEN b.sumDebt ELSE 0 END) AS grather100Days,
           SUM(CASE WHEN b.category = 6 AND b.realDebtDays <= 100 THEN b.sumDebt ELSE 0 END) AS other,
           SUM(CASE WHEN FIND_IN_SET(b.category, categories) > 0 THEN b.sumDebt ELSE 0 END) AS debtSum,
           SUM(b.sumDebt) AS AllSum, MAX(m.name) AS supervizer, MAX(e.name) AS tp
    FROM debitore_documents b
    JOIN ent_Contacts c ON c.id_contact = b.contact_id
    LEFT JOIN ent_MainManagers m ON m.id = c.mainManager_id
    LEFT JOIN ent_Employe e ON e.id = c.employe_id
    GROUP BY b.contact_id, b.name
    ORDER BY b.name;
END //

-- Долг контактов на дату для сверки (006 SourceDebitoreReport): весь, просроченный, просроченный от 8 дней.
-- CALL tst_ContactsDebitReports(@byDate)
CREATE PROCEDURE tst_ContactsDebitReports(IN byDate DATETIME)
BEGIN
    CALL dsh_DebitoreDocuments(byDate);
    SELECT b.contact_id, SUM(b.sumDebt) AS AllSum,
           SUM(CASE WHEN b.realDebtDays > 0 THEN b.sumDebt ELSE 0 END) AS debtSum,
           SUM(CASE WHEN b.realDebtDays >= 8 THEN b.sumDebt ELSE 0 END) AS from8
    FROM debitore_documents b
    GROUP BY b.contact_id;
END //

-- Элементы группы фильтра по её псевдониму (rpt_Dimension.value) (GroupElement: id, name).
-- CALL dsh_GetGroupItems(@Group)
CREATE PROCEDURE dsh_GetGroupItems(IN `Group` VARCHAR(100))
SELECT x.id, x.name FROM (
    SELECT 'Good_name' AS grp, g.id_good AS id, g.name FROM ent_Goods g
    UNION ALL SELECT 'Good_brend', b.id, b.name FROM ent_Brends b
    UNION ALL SELECT 'Good_GroupNMK', n.id, n.name FROM ent_GroupNMK n
    UNION ALL SELECT 'Good_subGroupNMK', n.id, n.name FROM ent_GroupNMK n
    UNION ALL SELECT 'Good_kindPacking', k.id, k.name FROM ent_KindPacking k
    UNION ALL SELECT 'Contact_name', c.id_contact, c.name FROM ent_Contacts c
    UNION ALL SELECT 'Contact_FirstLevel', f.id, f.name FROM ent_FirstLevels f
    UNION ALL SELECT 'Contact_SecondLevel', f.id, f.name FROM ent_FirstLevels f
    UNION ALL SELECT 'Contact_ThirdLevel', f.id, f.name FROM ent_FirstLevels f
    UNION ALL SELECT 'Contact_MainManager', m.id, m.name FROM ent_MainManagers m
    UNION ALL SELECT 'Contact_Manager', e.id, e.name FROM ent_Employe e
    UNION ALL SELECT 'Contact_Region', r.id, r.name FROM ent_Regions r
    UNION ALL SELECT 'Contact_RegionId', r.id, r.name FROM ent_Regions r
    UNION ALL SELECT 'Contact_Category', cc.id, cc.name FROM ent_ContactCategory cc
    UNION ALL SELECT 'Contact_Group', cg.id, cg.name FROM ent_ContactGroups cg) x
WHERE x.grp = `Group`
ORDER BY x.name //

-- Значения групп за период: контакты с отгрузками с @strDate по @end (одна строковая колонка).
-- CALL dsh_GetGroupsByPeriod(@strDate, @end)
CREATE PROCEDURE dsh_GetGroupsByPeriod(IN strDate DATETIME, IN `end` DATETIME)
SELECT DISTINCT c.name
FROM ent_Contacts c
JOIN ent_Delivery d ON d.contact_id = c.id_contact
WHERE d.isDeleted = 0 AND d.`date` BETWEEN DATE(strDate) AND DATE(`end`)
ORDER BY c.name //

-- Значения иерархии для фильтров доступа к данным (MdxHierarchyValueView: id, name, hierarchyId);
-- иерархии и справочники - как в 003 DAL/MdxSecurityProvider.
-- CALL dsh_GetMdxFilters(@hierarchyId)
CREATE PROCEDURE dsh_GetMdxFilters(IN hierarchyId INT)
SELECT x.id, x.name, hierarchyId AS hierarchyId FROM (
    SELECT f.id, f.name, 7 AS h FROM ent_FirstLevels f
    UNION ALL SELECT f.id, f.name, 14 FROM ent_FirstLevels f
    UNION ALL SELECT f.id, f.name, 15 FROM ent_FirstLevels f
    UNION ALL SELECT m.id, m.name, 8 FROM ent_MainManagers m
    UNION ALL SELECT e.id, e.name, 9 FROM ent_Employe e
    UNION ALL SELECT r.id, r.name, 10 FROM ent_Regions r
    UNION ALL SELECT n.id, n.name, 3 FROM ent_GroupNMK n
    UNION ALL SELECT g.id, CONCAT(g.`key`, ' ', g.name), 13 FROM ent_ContactGroups g
    UNION ALL SELECT g.id_good, g.name, 6 FROM ent_Goods g) x
WHERE x.h = hierarchyId
ORDER BY x.name //

-- Номенклатура для отчёта показателей продаж: JSON-массив [{id, name}] одной ячейкой, байты в windows-1251.
-- CALL [rpt_GetNomenclature]
CREATE PROCEDURE rpt_GetNomenclature()
SELECT CAST(CONVERT(CONVERT(COALESCE(JSON_ARRAYAGG(JSON_OBJECT('id', g.id_good, 'name', g.name)), '[]') USING utf8mb4) USING cp1251) AS BINARY) AS js
FROM ent_Goods g
WHERE g.isGroup = 0 AND COALESCE(g.isDeleted, 0) = 0 //

-- Контакты для отчёта показателей продаж: JSON-массив [{id, name}] одной ячейкой, байты в windows-1251.
-- CALL [rpt_GetContacts]
CREATE PROCEDURE rpt_GetContacts()
SELECT CAST(CONVERT(CONVERT(COALESCE(JSON_ARRAYAGG(JSON_OBJECT('id', c.id_contact, 'name', c.name)), '[]') USING utf8mb4) USING cp1251) AS BINARY) AS js
FROM ent_Contacts c //

-- Срез: продажи контактов за день (ключ id_contact; delRub, planSum, delKg, delCount, contactCount).
-- CALL FaceSalesByContacts(@period)
CREATE PROCEDURE FaceSalesByContacts(IN period DATETIME)
SELECT r.contact_id AS id_contact, SUM(r.`sum`) AS delRub, SUM(r.planSum) AS planSum, SUM(r.weight) AS delKg,
       SUM(r.delCount) AS delCount, MAX(r.`count`) AS contactCount
FROM rep_SumWeightByDay r
JOIN ent_Contacts c ON c.id_contact = r.contact_id
WHERE c.isReport = 1 AND r.period = DATE(period)
GROUP BY r.contact_id //

-- Отчёт показателей продаж для сверки: продажи контактов за период (ключ contact_id).
-- CALL tst_SalesIndicatorContacts(@beginDate, @endDate)
CREATE PROCEDURE tst_SalesIndicatorContacts(IN beginDate DATETIME, IN endDate DATETIME)
SELECT r.contact_id, SUM(r.`sum`) AS `Sum`, SUM(r.planSum) AS PlanSum, SUM(r.weight) AS Weight,
       SUM(r.delCount) AS DeliveryCount, MAX(r.`count`) AS ContactsCount
FROM rep_SumWeightByDay r
JOIN ent_Contacts c ON c.id_contact = r.contact_id
WHERE c.isReport = 1 AND r.period BETWEEN DATE(beginDate) AND DATE(endDate)
GROUP BY r.contact_id //

-- Отчёт по периодам: значение показателя по контактам JSON-массивом [{contact_id, numerator}] одной ячейкой.
-- @indicator - id показателя (ByPeriodIndicators: 2 руб, 6 кг, 9 точки, 11 отгрузки, 24 себестоимость); @period не используется.
-- CALL rpt_ByPeriods(@beginDate, @endDate, @period, @indicator)
CREATE PROCEDURE rpt_ByPeriods(IN beginDate DATETIME, IN endDate DATETIME, IN period BIGINT, IN indicator INT)
SELECT COALESCE(JSON_ARRAYAGG(JSON_OBJECT('contact_id', x.contact_id, 'numerator', x.numerator)), '[]') AS js
FROM (SELECT r.contact_id,
             CASE indicator WHEN 2 THEN SUM(r.`sum`) WHEN 6 THEN SUM(r.weight) WHEN 9 THEN MAX(r.`count`)
                            WHEN 11 THEN SUM(r.delCount) WHEN 24 THEN SUM(r.planSum) END AS numerator
      FROM rep_SumWeightByDay r
      JOIN ent_Contacts c ON c.id_contact = r.contact_id
      WHERE c.isReport = 1 AND r.period BETWEEN DATE(beginDate) AND DATE(endDate)
      GROUP BY r.contact_id) x //

DELIMITER ;
