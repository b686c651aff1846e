/*
 * Runs report queries end to end against MariaDB. Each test inserts employees, contacts, goods,
 * deliveries, returns and debts tagged with a unique mark. It then reads them through the OLAP
 * source provider, the main-page FaceData JSON or the production range helper, and compares the
 * results with sums worked out by hand. The constructor registers the MDX builder factory and the
 * hierarchy map in the container before any query is built. Contact names carry the mark plus a
 * random suffix, so each test picks out its own contacts by id or by name.
 */
using System;
using System.Configuration;
using System.Linq;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.DAL.FaceInRoleData;
using Dashboard.OLAP.Mdx;
using Dashboard.ValidateCalculation;
using MySqlConnector;
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using ServicesExt;
using Xunit;
using static Dashboard.Tests.Web.WebActions;

namespace Dashboard.Tests.Olap
{
    /// <summary>
    /// MDX отчётов через MdxExecutor.RunMdx и заменитель Analysis Services над строками фактов в MariaDB
    /// (db/mariadb.sh start и load). Каждый тест заводит своих контрагентов с уникальной меткой (WebActions.Insert; его
    /// статический конструктор меняет чтение конфигурации, поэтому - в коллекции System.Web).
    /// </summary>
    [Collection("System.Web")]
    public class OlapCubeTests
    {
        /// <summary>
        /// Eight hex characters of a new GUID, unique per test instance, written into inserted
        /// names and keys.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);

        public OlapCubeTests()
        {
            InjectionHelper.RegisterType<IMdxBuilderFactory, MdxBuilderFactory>();
            InjectionHelper.RegisterType<IHierarchiesMap, HierrarhiesMapGetter>();
        }

        /// <summary>
        /// Inserts a contact for the given employee, with a name unique within this test, and
        /// returns the new id.
        /// </summary>
        private int Contact(int employee)
        {
            return Insert("INSERT INTO ent_Contacts (name, employe_id) VALUES (@p0, @p1)", "Контрагент " + mark + Guid.NewGuid().ToString("N").Substring(0, 4), employee);
        }

        /// <summary>
        /// Отгрузка контрагента: строки (сумма, вес, себестоимость) одного документа.
        /// </summary>
        private void Delivery(int contact, DateTime date, params decimal[][] details)
        {
            // Shorthand for a delivery that is not marked deleted.
            Delivery(contact, date, false, details);
        }

        /// <summary>
        /// Each call inserts its own good and one delivery document whose three date columns all
        /// hold the given date. Each detail triple puts d[0] into all three sum columns, d[1] into
        /// weight and d[2] into cost.
        /// </summary>
        private void Delivery(int contact, DateTime date, bool deleted, params decimal[][] details)
        {
            var good = Insert("INSERT INTO ent_Goods (name, hst_datetime, isGroup, Price) VALUES (@p0, NOW(), 0, 0)", "Товар " + mark);
            var delivery = Insert("INSERT INTO ent_Delivery (dateOpen, dateClose, contact_id, `key`, isDeleted, `date`) VALUES (@p0, @p0, @p1, @p2, @p3, @p0)",
                date, contact, "ОТ-" + mark, deleted);
            foreach (var d in details)
            {
                Insert("INSERT INTO ent_DeliveryDetails (good_id, delivery_id, sumBeforeDiscount, sumAfterDiscount, sumPrice, weight, cost) VALUES (@p0, @p1, @p2, @p2, @p2, @p3, @p4)",
                    good, delivery, d[0], d[1], d[2]);
            }
        }

        // Сверка источника OLAP (006): отгрузки, возвраты и долг на день - суммы строк фактов по контрагентам.
        [Fact]
        public void OlapSource_SumsTheFactRowsOfEachContactOnTheDay()
        {
            var day = new DateTime(2025, 3, 5);
            var employee = Insert("INSERT INTO ent_Employe (name) VALUES (@p0)", "ТП " + mark);
            var first = Contact(employee);
            var second = Contact(employee);
            // Expected for the first contact: sum 100 + 50 + 20 = 170, weight 10 + 5 + 2 = 17 and
            // cost 80 + 30 + 15 = 125, from two delivery documents.
            Delivery(first, day, new[] { 100m, 10m, 80m }, new[] { 50m, 5m, 30m });
            Delivery(first, day, new[] { 20m, 2m, 15m });
            Delivery(second, day, new[] { 7m, 1m, 5m });
            // Другой день и удалённый документ не считаются
            Delivery(first, day.AddDays(1), new[] { 1000m, 100m, 1m });
            // Same contact and day but flagged deleted, so its 1000 must not appear in any total.
            Delivery(first, day, true, new[] { 1000m, 100m, 1m });
            Insert("INSERT INTO ent_ReturnGoods (contact_id, `date`, sumAll) VALUES (@p0, @p1, 12.5)", first, day);
            // Долг на день: не погашенный, погашенный позже и погашенный раньше (не считается)
            Insert("INSERT INTO ent_Debitore (`key`, contact_id, `date`, dateCompensation, sumDebt) VALUES (@p0, @p1, @p2, NULL, 300)", mark, first, day.AddDays(-10));
            // The debt of 60, compensated two days after the day, still counts on that day. The 40
            // below was compensated the day before and is excluded, leaving 60 for the second
            // contact.
            Insert("INSERT INTO ent_Debitore (`key`, contact_id, `date`, dateCompensation, sumDebt) VALUES (@p0, @p1, @p2, @p3, 60)", mark, second, day.AddDays(-3), day.AddDays(2));
            Insert("INSERT INTO ent_Debitore (`key`, contact_id, `date`, dateCompensation, sumDebt) VALUES (@p0, @p1, @p2, @p3, 40)", mark, second, day.AddDays(-5), day.AddDays(-1));

            var source = SourceFabric.GetSourceProvider(SourceStrings.OLAP);
            // GetValue is called for the day before the pair reads; its result is not used here.
            source.GetValue("Отгрузка факт, руб", day);
            // Looks up one indicator for one contact id among the pairs for the day;
            // SingleOrDefault yields 0 when that contact has no value.
            Func<string, int, decimal> value = (indicator, key) =>
                source.TransformIndicatorPair(indicator, day, (id, v) => new { id, v }).Where(p => p.id == key).Select(p => p.v).SingleOrDefault();

            Assert.Equal(170m, value("Отгрузка факт, руб", first));
            Assert.Equal(17m, value("Отгрузка факт, кг", first));
            Assert.Equal(125m, value("Себестоимость, руб", first));
            Assert.Equal(2m, value("Количество отгрузок, шт", first));
            // A contact with deliveries counts as one worked point, even with two documents.
            Assert.Equal(1m, value("Количество сработавших точек, шт", first));
            Assert.Equal(7m, value("Отгрузка факт, руб", second));
            Assert.Equal(12.5m, value("Возвраты, руб", first));
            Assert.Equal(300m, value("Задолженность, руб", first));
            Assert.Equal(60m, value("Задолженность, руб", second));
        }

        // Главная страница (004 FaceData): по дням - сумма, средняя отгрузка (вычисляемая мера delKg) и число отгрузок контрагента.
        [Fact]
        public void FaceSaleIndicators_GiveTheAverageDeliveryOfTheFilteredContactPerDay()
        {
            var day = new DateTime(2025, 6, 11);
            var contact = Contact(Insert("INSERT INTO ent_Employe (name) VALUES (@p0)", "ТП " + mark));
            // A second contact with employee id 0; its 1000 delivery must be left out by the
            // filter on the first contact.
            var other = Contact(0);
            Delivery(contact, day, new[] { 100m, 10m, 80m }, new[] { 50m, 5m, 30m });
            Delivery(contact, day, new[] { 30m, 3m, 20m });
            Delivery(other, day, new[] { 1000m, 100m, 800m });

            // The filter names the contact by its stored name, and the accounting range is built
            // around the day.
            var json = new FaceData(new ProdutionMonthAccounting(null, day), ContactFilter(contact), 1).GetFaceData();

            Assert.StartsWith("[{\"reportDaysDataProduction\":[", json);
            // delRub is 100 + 50 + 30 = 180 over two documents, so delKg, the average per
            // delivery, is 180 / 2 = 90.
            Assert.Contains("{\"period\":\"2025.06.11\",\"delRub\":\"180.00\",\"delKg\":\"90.00\",\"delCount\":\"2.00\"}", json);
            // The next day has no deliveries and still appears, with zeros.
            Assert.Contains("{\"period\":\"2025.06.12\",\"delRub\":\"0.00\",\"delKg\":\"0.00\",\"delCount\":\"0.00\"}", json);
            // The same day of the previous year is listed as well.
            Assert.Contains("{\"period\":\"2024.06.11\",", json);
        }

        // Причины возвратов на главной (004 TotalQuery): кавычки в названии причины не ломают JSON.
        [Fact]
        public void FaceReasonsOfReturns_StayJsonWhenACauseHasQuotes()
        {
            var day = new DateTime(2025, 6, 11);
            var contact = Contact(0);
            // The cause name puts double quotes around the mark.
            var cause = Insert("INSERT INTO ent_CauseReturn (name) VALUES (@p0)", "Брак \"" + mark + "\"");
            Insert("INSERT INTO ent_ReturnGoods (contact_id, `date`, sumAll, causeReturn_id) VALUES (@p0, @p1, 15, @p2)", contact, day, cause);

            var json = new FaceData(new ProdutionMonthAccounting(null, day), ContactFilter(contact), 1).GetFaceData();

            var reasons = Newtonsoft.Json.Linq.JArray.Parse(json)[0]["reasonOfReturnsProduction"];
            // In the output, the double quotes of the cause name appear as single quotes, and the
            // JSON still parses.
            Assert.Equal("15.00", (string)reasons.Single(r => (string)r["period"] == "2025.06.11")["Брак '" + mark + "'"]["sum"]);
        }

        // Диапазон производственного учёта (главная): день января в последнем месяце прошлого производственного
        // года и день со временем в последний день диапазона - в своём диапазоне, а не в чужом.
        [Fact]
        public void ProductionRange_ContainsJanuaryDaysOfLastProductionYearAndTimesOfItsLastDay()
        {
            // 10 January 2025 lies in the last production month of 2024, which starts 2024-12-30,
            // and the range built from it still contains it.
            var january = new ProdutionMonthAccounting(null, new DateTime(2025, 1, 10));
            Assert.InRange(new DateTime(2025, 1, 10), january.FirstDayOfMonthRange, january.LastDayOfMonthRange);
            // The range ends on the date of its last day, 2024-03-24, even when the given day
            // carries a time of 15:00.
            Assert.Equal(new DateTime(2024, 3, 24), new ProdutionMonthAccounting(null, new DateTime(2024, 3, 24, 15, 0, 0)).LastDayOfMonthRange);
        }

        // Ячейка куба с decimal или long (не double) читается своим значением, а не нулём.
        [Fact]
        public void CellValue_OfDecimalOrLong_IsReadAsItIs()
        {
            // Builds a CellSet through its non-public constructor with no axes and two cells, a
            // decimal and a long.
            var cs = (Microsoft.AnalysisServices.AdomdClient.CellSet)Activator.CreateInstance(typeof(Microsoft.AnalysisServices.AdomdClient.CellSet),
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
                new object[] { new System.Collections.Generic.List<Microsoft.AnalysisServices.AdomdClient.Axis>(), new object[] { 12.5m, 7L }, 2 }, null);
            Assert.Equal(12.5m, cs.ToDecimal(0));
            // The long 7 is read as 7, not as 0.
            Assert.Equal(7m, cs.ToDecimal(1));
        }

        /// <summary>
        /// Reads the contact's name with a direct MariaDB query. It returns that name as the only
        /// value under the Contact_name key, the form FaceData takes as a filter.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<string>> ContactFilter(int contact)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                connection.Open();
                var command = new MySqlCommand("SELECT name FROM ent_Contacts WHERE id_contact = @id", connection);
                command.Parameters.AddWithValue("@id", contact);
                return new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<string>> { { "Contact_name", new[] { (string)command.ExecuteScalar() } } };
            }
        }
    }
}
