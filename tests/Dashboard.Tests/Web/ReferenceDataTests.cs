/*
 * Integration tests for the reference-data controllers: positions, employees, indicators, raw
 * material prices, good groups, goods and contact cards. Create actions return no id, so rows are
 * created through a controller or the context and then read back by a name that carries the
 * instance's mark. Most checks go through the list actions (via Rows and Row), the model-state
 * errors of refused edits, or the stored rows.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Dashboard.Controllers;
using Dashboard.DB;
using Dashboard.DB.Hack;
using Dashboard.DB.Models;
using Newtonsoft.Json.Linq;
using Xunit;
using static Dashboard.Tests.Web.WebActions;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Справочники (сотрудники, должности, показатели, цены сырья, группы товаров, товары, контрагенты) через их
    /// контроллеры с MariaDB.
    /// </summary>
    [Collection("System.Web")]
    public class ReferenceDataTests
    {
        /// <summary>
        /// Eight hex characters of a fresh GUID, new for each test instance, appended to every name
        /// so lookups by name stay unique across tests and runs.
        /// </summary>
        private readonly string mark = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly System.Security.Principal.IPrincipal admin = User("admin", "Administrator");

        /// <summary>
        /// Compares string forms so an int id matches a JSON number token; Single throws unless
        /// exactly one row matches.
        /// </summary>
        private static JToken Row(JArray rows, string field, object value)
        {
            return rows.Single(el => el[field].ToString() == value.ToString());
        }

        /// <summary>
        /// Create returns no id, so the new position is found by its marked name. A parentId of -1
        /// gives a top-level position, whose parent_id is later asserted null.
        /// </summary>
        private int CreatePosition(string name, int parentId)
        {
            Act(new PositionsController(), admin, c => c.Create(new Position { name = name + mark, parent_id = parentId }));
            using (var db = DashboardDB.Create())
            {
                return db.Positions.Single(el => el.name == name + mark).id;
            }
        }

        /// <summary>
        /// Same lookup by marked surname as CreatePosition; -1 gives an employee without a
        /// superior.
        /// </summary>
        private int CreateEmployee(string surname, int positionId, int parentId)
        {
            Act(new EmployeesController(), admin, c => c.Create(new Employee { surname = surname + mark, name = "Иван", position_id = positionId, parent_id = parentId }));
            using (var db = DashboardDB.Create())
            {
                return db.Employees.Single(el => el.surname == surname + mark).id;
            }
        }

        // Должность начальника выше должности сотрудника по ключу с разделителем: ключ соседней должности, начинающийся
        // теми же цифрами (".1.5" и ".1.50"), не делает её начальствующей.
        [Fact]
        public void Employees_ListedWithSuperior_EditRefusesSuperiorOfLowerPosition_DismissedAndRestored()
        {
            var director = CreatePosition("Директор", -1);
            var manager = CreatePosition("Менеджер", director);
            var boss = CreateEmployee("Петров", director, -1);
            var worker = CreateEmployee("Сидоров", manager, boss);
            var clerk = CreatePosition("Клерк", director);
            using (var db = DashboardDB.Create())
            {
                // The clerk's key becomes the manager's key plus "0" (for example ".1.5" and
                // ".1.50"), so a plain prefix test would wrongly rank the manager above the clerk.
                db.Positions.Find(clerk).treeKey = db.Positions.Find(manager).treeKey + "0";
                db.SaveChanges();
            }
            var refused = new EmployeesController();
            // A worker holding the manager position is refused as superior of a clerk, so Create
            // returns the form view with an error on parent_id.
            Assert.IsType<ViewResult>(Act(refused, admin, c => c.Create(new Employee { surname = "Клерков" + mark, name = "Иван", position_id = clerk, parent_id = worker })));
            Assert.True(refused.ModelState.ContainsKey("parent_id"));

            // The employee list shows the superior as "surname name" and the position by name.
            var rows = Rows(Act(new EmployeesController(), admin, c => c.AllEmployees(1, null)));
            Assert.Equal("Петров" + mark + " Иван", Row(rows, "id", worker)["Parent"]);
            Assert.Equal("Менеджер" + mark, Row(rows, "id", worker)["Position"]);

            var edit = new EmployeesController();
            // Making the director-level boss report to his own subordinate is refused with the
            // exact message asserted next.
            Assert.IsType<ViewResult>(Act(edit, admin, c => c.Edit(new Employee { id = boss, surname = "Петров" + mark, name = "Иван", position_id = director, parent_id = worker })));
            Assert.Equal("Ожидается сотрудник с должностью: ", edit.ModelState["parent_id"].Errors[0].ErrorMessage);

            // Dismissal stores the given end date on the worker. The boss's parent_id is asserted
            // to stay null afterwards.
            Act(new EmployeesController(), admin, c => c.DeleteConfirmed(worker, new DateTime(2026, 12, 1)));
            using (var db = DashboardDB.Create())
            {
                Assert.Null(db.Employees.Find(boss).parent_id);
                Assert.Equal(new DateTime(2026, 12, 1), db.Employees.Find(worker).endDate);
            }
            // Restore is checked for the anti-forgery attribute by reflection; after restoring,
            // the end date is cleared and the tree key rebuilt as the boss's key plus "." plus the
            // worker's id.
            Assert.True(typeof(EmployeesController).GetMethod("Restore").IsDefined(typeof(ValidateAntiForgeryTokenAttribute), false));
            Act(new EmployeesController(), admin, c => c.Restore(worker));
            using (var db = DashboardDB.Create())
            {
                Assert.Null(db.Employees.Find(worker).endDate);
                Assert.Equal(db.Employees.Find(boss).treeKey + "." + worker, db.Employees.Find(worker).treeKey);
            }
        }

        [Fact]
        public void Positions_EditRefusesOwnDescendantAsParent_DeleteRefusedWhileChildrenExist()
        {
            var director = CreatePosition("Директор", -1);
            var manager = CreatePosition("Менеджер", director);
            Assert.Equal("Директор" + mark, Row(Rows(Act(new PositionsController(), admin, c => c.AllPositions(1, null))), "id", manager)["parentName"]);

            // The manager is the director's own child, so using it as the director's parent is
            // refused and the stored parent stays null.
            Assert.IsType<ViewResult>(Act(new PositionsController(), admin, c => c.Edit(new Position { id = director, name = "Директор" + mark, parent_id = manager })));
            using (var db = DashboardDB.Create())
            {
                Assert.Null(db.Positions.Find(director).parent_id);
            }

            // While the manager still hangs under the director, deleting the director returns the
            // Error view; after the manager's delete answers success, the same delete goes
            // through.
            Assert.Equal("Error", ((ViewResult)Act(new PositionsController(), admin, c => c.DeleteConfirmed(director))).ViewName);
            Assert.True((bool)Answer(Act(new PositionsController(), admin, c => c.DeleteConfirmed(manager)))["success"]);
            Act(new PositionsController(), admin, c => c.DeleteConfirmed(director));
            using (var db = DashboardDB.Create())
            {
                Assert.False(db.Positions.Any(el => el.id == director || el.id == manager));
            }
        }

        [Fact]
        public void Indicators_CreatedEditedListedAndDeleted()
        {
            // Created by name only; the id is then read back by that unique name for the edit,
            // list and delete steps.
            Act(new IndicatorsByPeriodRptsController(), admin, c => c.Create(new IndicatorsByPeriodRpt { name = mark, measureName = "[Measures].[Sum]" }));
            int id;
            using (var db = DashboardDB.Create())
            {
                id = db.IndicatorsByPeriodRpt.Single(el => el.name == mark).id;
            }
            Act(new IndicatorsByPeriodRptsController(), admin, c => c.Edit(new IndicatorsByPeriodRpt { id = id, name = mark, measureName = "[Measures].[Sum]", bkgName = "БКГ" }));
            Assert.Equal("БКГ", Row(Rows(Act(new IndicatorsByPeriodRptsController(), admin, c => c.AllIndicatorsByPeriodRpts(1, null))), "id", id)["bkgName"]);

            Act(new IndicatorsByPeriodRptsController(), admin, c => c.DeleteConfirmed(id));
            using (var db = DashboardDB.Create())
            {
                Assert.Null(db.IndicatorsByPeriodRpt.Find(id));
            }
        }

        [Fact]
        public void BasicMaterialPrice_TakesTheUsersEmployee_AdministratorsTheFirst_NeedsApplyDate()
        {
            int material, priceType, first;
            using (var db = DashboardDB.Create())
            {
                material = db.BasicMaterials.Add(new BasicMaterial { Name = mark }).id;
                priceType = db.BasicMaterialPriceTypes.Add(new BasicMaterialPriceType { Name = mark }).id;
                db.SaveChanges();
                // The ids are read back by the marked names after SaveChanges.
                material = db.BasicMaterials.Single(el => el.Name == mark).id;
                priceType = db.BasicMaterialPriceTypes.Single(el => el.Name == mark).id;
            }
            var own = CreateEmployee("Снабженец", CreatePosition("Снабженец", -1), -1);
            using (var db = DashboardDB.Create())
            {
                db.Employees.Find(own).userName = mark;
                db.SaveChanges();
                // The administrator is not tied to an employee, so the price is expected to fall
                // back to this first employee.
                first = db.Employees.First().id;
            }
            Func<decimal, DateTime?, BasicMaterialPrice> price = (value, date) =>
                new BasicMaterialPrice { basicMaterial_id = material, basicMaterialPriceType_id = priceType, Price = value, ApplyDate = date };

            // Prices 10 (by the Financier, recorded under their own employee) and 20 (by the
            // administrator) are ordered by price below, giving employee ids own then first.
            Assert.IsType<RedirectToRouteResult>(Act(new BasicMaterialController(), User(mark, "Financier"), c => c.Create(price(10, DateTime.Today))));
            Assert.IsType<RedirectToRouteResult>(Act(new BasicMaterialController(), admin, c => c.Create(price(20, DateTime.Today))));
            var refused = new BasicMaterialController();
            // A missing apply date is refused on the ApplyDate field, and no third price is
            // stored.
            Assert.IsType<ViewResult>(Act(refused, User(mark, "Financier"), c => c.Create(price(30, null))));
            Assert.Equal("Укажите дату применения цены", refused.ModelState["ApplyDate"].Errors[0].ErrorMessage);

            using (var db = DashboardDB.Create())
            {
                var prices = db.BasicMaterialPrices.Where(el => el.basicMaterial_id == material).OrderBy(el => el.Price).ToArray();
                Assert.Equal(new[] { own, first }, prices.Select(el => el.employee_id));
            }
        }

        [Fact]
        public void GoodGroupsAndGoods_ListedWithTheirGoods()
        {
            int cheese, butter, group;
            using (var db = DashboardDB.Create())
            {
                cheese = db.Goods.Add(new Good { name = "Сыр " + mark, Price = 100, hst_datetime = DateTime.Now }).id_good;
                db.Goods.Add(new Good { name = "Масло " + mark, Price = 50, hst_datetime = DateTime.Now });
                // A good flagged as a group, carrying the mark; the goods list below is expected
                // to leave it out, showing only cheese and butter.
                db.Goods.Add(new Good { name = "Молочные " + mark, isGroup = true, hst_datetime = DateTime.Now });
                db.SaveChanges();
                cheese = db.Goods.Single(el => el.name == "Сыр " + mark).id_good;
                butter = db.Goods.Single(el => el.name == "Масло " + mark).id_good;
            }
            Act(new GoodGroupController(), admin, c => c.Create(new HackGoodGroup { Name = mark }));
            using (var db = DashboardDB.Create())
            {
                group = db.HackGoodGroups.Single(el => el.Name == mark).id;
                db.HackGoodsInGroups.Add(new HackGoodsInGroup { good_id = cheese, goodGroup_id = group });
                db.HackGoodsInGroups.Add(new HackGoodsInGroup { good_id = butter, goodGroup_id = group });
                db.SaveChanges();
            }

            // The group row lists its goods' names joined by a comma, in the order asserted:
            // cheese, then butter.
            Assert.Equal("Сыр " + mark + ",Масло " + mark, Row(Rows(Act(new GoodGroupController(), admin, c => c.AllHackGoodGroups(1, null))), "Name", mark)["Goods"]);
            var goods = Rows(Act(new GoodController(), admin, c => c.AllHackGoods(1, null))).Where(el => el["name"].ToString().EndsWith(mark));
            Assert.Equal(new[] { "Сыр " + mark, "Масло " + mark }, goods.Select(el => el["name"].ToString()));
        }

        [Fact]
        public void ContactCard_CountsChecksAveragesAndFrequencyOfItsDeliveries()
        {
            int contact;
            using (var db = DashboardDB.Create())
            {
                contact = db.Contacts.Add(new Contact { name = mark }).id;
                db.SaveChanges();
                contact = db.Contacts.Single(el => el.name == mark).id;
                // Two checks, on 2 and 20 November; each has one line of day × 10 and one of 30,
                // so 20 + 30 and 200 + 30, total 280 over four lines.
                foreach (var day in new[] { 2, 20 })
                {
                    var delivery = db.Deliveries.Add(new Delivery { contact_id = contact, dateOpen = new DateTime(2026, 11, day), dateClose = new DateTime(2026, 11, day), cashCheckNumber = "Ч-" + day });
                    db.SaveChanges();
                    db.DeliveryDetails.Add(new DeliveryDetail { delivery_id = delivery.id, sumBeforeDiscount = day * 10, sumAfterDiscount = day * 10, count = 1 });
                    db.DeliveryDetails.Add(new DeliveryDetail { delivery_id = delivery.id, sumBeforeDiscount = 30, sumAfterDiscount = 30, count = 1 });
                }
                db.SaveChanges();
            }
            Assert.Equal(mark, Row(Rows(Act(new ContactController(), admin, c => c.AllContacts(1, null))), "id", contact)["name"]);

            var card = new ContactController();
            Act(card, admin, c => c.Info(contact));
            ContactInfo info = card.ViewBag.ContactInfo;
            Assert.Equal(2, info.CountCashCheck);
            // 280 over 2 checks gives 140; 280 over 4 lines gives 70 per good. Check headers come
            // newest first.
            Assert.Equal((20 + 30 + 200 + 30) / 2m, info.AverageCashCheck);
            Assert.Equal((20 + 30 + 200 + 30) / 4m, info.AverageGood);
            Assert.Equal("Раз в месяц", info.FrequencyVisit);
            Assert.Equal(new[] { "Ч-20", "Ч-2" }, info.CashCheckInfos.Where(el => el.isHeader).Select(el => el.Number));

            // Без отгрузок - нули; визиты раз в 30 дней (60 дней на 2 визита) - раз в месяц.
            int idle, monthly;
            using (var db = DashboardDB.Create())
            {
                idle = db.Contacts.Add(new Contact { name = "Без отгрузок " + mark }).id;
                monthly = db.Contacts.Add(new Contact { name = "Раз в месяц " + mark }).id;
                db.SaveChanges();
                idle = db.Contacts.Single(el => el.name == "Без отгрузок " + mark).id;
                monthly = db.Contacts.Single(el => el.name == "Раз в месяц " + mark).id;
                db.Deliveries.Add(new Delivery { contact_id = monthly, dateOpen = new DateTime(2026, 9, 1), dateClose = new DateTime(2026, 9, 1), cashCheckNumber = "М-1" });
                db.Deliveries.Add(new Delivery { contact_id = monthly, dateOpen = new DateTime(2026, 10, 31), dateClose = new DateTime(2026, 10, 31), cashCheckNumber = "М-2" });
                db.SaveChanges();
            }
            card = new ContactController();
            Act(card, admin, c => c.Info(idle));
            info = card.ViewBag.ContactInfo;
            // A contact with no deliveries gets zero counts and averages and the text for not
            // visiting.
            Assert.Equal(new object[] { 0, 0m, 0m, "Не посещает" }, new object[] { info.CountCashCheck, info.AverageCashCheck, info.AverageGood, info.FrequencyVisit });
            // GetFrequencyVisit is called directly, without building the whole card.
            Assert.Equal("Раз в месяц", new ContactController().GetFrequencyVisit(monthly));
        }
    }
}
