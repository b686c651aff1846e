using System.Collections.Generic;
using System.Linq;
using Dashboard.DB.Models;

namespace DashboardModels.Models.HierarchyMenu
{
    /// <summary>
    /// Пункт меню-дерева сотрудников или должностей. treeKey - путь от корня через точку
    /// (".3.12"), parent_id - родитель.
    /// </summary>
    public class HierarchyMenuInfo
    {
        /// <summary>
        /// Пункт меню; expanded - раскрыт ли узел в дереве.
        /// </summary>
        public HierarchyMenuInfo(bool expanded)
        {
            this.expanded = expanded;
        }

        /// <summary>
        /// Id сотрудника или должности.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Название.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Путь от корня.
        /// </summary>
        public string treeKey { get; set; }

        /// <summary>
        /// Id родителя.
        /// </summary>
        public int? parent_id { get; set; }

        /// <summary>
        /// Цвет фона.
        /// </summary>
        public string backColor { get; set; }

        /// <summary>
        /// Цвет текста.
        /// </summary>
        public string color { get; set; }

        /// <summary>
        /// Раскрыт ли узел.
        /// </summary>
        public bool expanded { get; set; }

        /// <summary>
        /// Отступ в списке, px: 20 на уровень вложенности.
        /// </summary>
        public int padding { get; set; }

        /// <summary>
        /// Ставит отступы по глубине treeKey относительно самого верхнего пункта.
        /// </summary>
        public static void SetPaddings(HierarchyMenuInfo[] items)
        {
            if (items == null || items.Length == 0)
            {
                return;
            }
            var top = items.Min(el => Depth(el));
            foreach (var item in items)
            {
                item.padding = (Depth(item) - top) * 20;
            }
        }

        /// <summary>
        /// Оставляет корень и его потомков по treeKey; без корня - пустой массив.
        /// </summary>
        public static void ExcludeParents(ref HierarchyMenuInfo[] items, Employee root)
        {
            if (root == null || string.IsNullOrEmpty(root.treeKey))
            {
                items = new HierarchyMenuInfo[0];
                return;
            }
            items = items.Where(el => el.treeKey == root.treeKey || (el.treeKey ?? "").StartsWith(root.treeKey + ".")).ToArray();
        }

        /// <summary>
        /// Упорядочивает по полному имени (имена от корня до пункта): дерево сверху вниз, соседи по
        /// алфавиту.
        /// </summary>
        public static void OrderByFullName(ref HierarchyMenuInfo[] items)
        {
            var byId = items.GroupBy(el => el.id).ToDictionary(el => el.Key, el => el.First());
            items = items.OrderBy(el => FullName(el, byId), System.StringComparer.CurrentCulture).ToArray();
        }

        /// <summary>
        /// Дерево для компонента на странице: узлы {id, text, backColor, color, expanded, items};
        /// корни - пункты, чьего родителя нет в массиве.
        /// </summary>
        public static object[] GetTreeViewData(HierarchyMenuInfo[] items)
        {
            items = items ?? new HierarchyMenuInfo[0];
            var ids = new HashSet<int>(items.Select(el => el.id));
            return Children(items, el => !el.parent_id.HasValue || !ids.Contains(el.parent_id.Value));
        }

        private static object[] Children(HierarchyMenuInfo[] items, System.Func<HierarchyMenuInfo, bool> isChild)
        {
            return items.Where(isChild).Select(el => (object)new
            {
                el.id,
                text = el.name,
                el.backColor,
                el.color,
                el.expanded,
                items = Children(items, child => child.parent_id == el.id && child.id != el.id)
            }).ToArray();
        }

        private static string FullName(HierarchyMenuInfo item, Dictionary<int, HierarchyMenuInfo> byId)
        {
            var names = new List<string>();
            var visited = new HashSet<int>();
            for (var current = item; current != null && visited.Add(current.id);)
            {
                names.Insert(0, current.name);
                HierarchyMenuInfo parent = null;
                current = current.parent_id.HasValue && byId.TryGetValue(current.parent_id.Value, out parent) ? parent : null;
            }
            return string.Join("\u0001", names);
        }

        private static int Depth(HierarchyMenuInfo item)
        {
            return (item.treeKey ?? "").Count(el => el == '.');
        }
    }
}
