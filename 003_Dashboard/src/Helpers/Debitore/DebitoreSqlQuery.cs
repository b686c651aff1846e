namespace Dashboard.Helpers.Debitore
{
    /// <summary>
    /// Тексты запросов отчета по ДЗ по договорам и документам (MariaDB). Договор - контакт
    /// (ent_Contacts), документ - долг ent_Debitore. &lt;calculateDate&gt; - день после даты отчета:
    /// долг документа до него и не погашенный до него; просрочка - дни сверх лимита контакта.
    /// Ответ - одна строка, в столбце jsontext JSON-массив строк.
    /// </summary>
    public static class DebitoreSqlQuery
    {
        private const string Documents = @"SELECT b.id, b.contact_id, c.name, b.`key`, b.`date`, b.sumDebt,
                 CASE WHEN x.days <= 0 THEN b.sumDebt ELSE 0 END AS LimitDebitore,
                 CASE WHEN x.days BETWEEN 1 AND 7 THEN b.sumDebt ELSE 0 END AS Debitore7Days,
                 CASE WHEN x.days BETWEEN 8 AND 14 THEN b.sumDebt ELSE 0 END AS Debitore14Days,
                 CASE WHEN x.days BETWEEN 15 AND 21 THEN b.sumDebt ELSE 0 END AS Debitore21Days,
                 CASE WHEN x.days BETWEEN 22 AND 28 THEN b.sumDebt ELSE 0 END AS Debitore28Days,
                 CASE WHEN x.days > 28 THEN b.sumDebt ELSE 0 END AS DebitoreMoreThen28Days
          FROM ent_Debitore b
          JOIN ent_Contacts c ON c.id_contact = b.contact_id
          JOIN (SELECT d.id, DATEDIFF('<calculateDate>', d.`date`) - 1 - cc.dayLimit AS days
                FROM ent_Debitore d JOIN ent_Contacts cc ON cc.id_contact = d.contact_id) x ON x.id = b.id
          WHERE b.`date` < '<calculateDate>' AND (b.dateCompensation IS NULL OR b.dateCompensation >= '<calculateDate>')";

        /// <summary>
        /// Договоры с долгом на дату: поле группы Contact_Agreement, id контакта, суммы долга по
        /// категориям просрочки и весь долг (AllSum).
        /// </summary>
        public const string AllAgreements = @"SELECT COALESCE(JSON_ARRAYAGG(JSON_OBJECT('field', 'Contact_Agreement', 'id', t.contact_id,
    'Contact_Agreement', t.name, 'LimitDebitore', t.LimitDebitore, 'Debitore7Days', t.Debitore7Days,
    'Debitore14Days', t.Debitore14Days, 'Debitore21Days', t.Debitore21Days, 'Debitore28Days', t.Debitore28Days,
    'DebitoreMoreThen28Days', t.DebitoreMoreThen28Days, 'AllSum', t.AllSum)), '[]') AS jsontext
FROM (SELECT contact_id, name, SUM(LimitDebitore) AS LimitDebitore, SUM(Debitore7Days) AS Debitore7Days,
             SUM(Debitore14Days) AS Debitore14Days, SUM(Debitore21Days) AS Debitore21Days,
             SUM(Debitore28Days) AS Debitore28Days, SUM(DebitoreMoreThen28Days) AS DebitoreMoreThen28Days,
             SUM(sumDebt) AS AllSum
      FROM (" + Documents + @") doc
      GROUP BY contact_id, name) t";

        /// <summary>
        /// Документы договора &lt;agreementId&gt; с долгом на дату (поле группы Contact_Document);
        /// &lt;ExpiredConditionalDays&gt; - условие на категории просрочки.
        /// </summary>
        public const string Document = @"SELECT COALESCE(JSON_ARRAYAGG(JSON_OBJECT('field', 'Contact_Document', 'id', t.id,
    'Contact_Document', t.`key`, 'date', t.`date`, 'LimitDebitore', t.LimitDebitore, 'Debitore7Days', t.Debitore7Days,
    'Debitore14Days', t.Debitore14Days, 'Debitore21Days', t.Debitore21Days, 'Debitore28Days', t.Debitore28Days,
    'DebitoreMoreThen28Days', t.DebitoreMoreThen28Days, 'AllSum', t.sumDebt)), '[]') AS jsontext
FROM (SELECT * FROM (" + Documents + @") doc WHERE doc.contact_id = <agreementId>) t
<ExpiredConditionalDays>";
    }
}
