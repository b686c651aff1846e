using System.IO;

namespace Exports.Excel
{
    /// <summary>
    /// Файлы, встроенные в сборку (шаблон книги BaseExcelWorkbook.xlsx: лист "Отчет" и стили:
    /// 0 - обычный, 1 - жирный, 2 - дата).
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// Копирует встроенный ресурс в файл (папка создаётся) и возвращает путь файла.
        /// </summary>
        public static string CopyResourceToFile(string resourceName, string filePath)
        {
            using (var resource = typeof(ResourceManager).Assembly.GetManifestResourceStream(resourceName))
            {
                if (resource == null)
                {
                    throw new FileNotFoundException("Нет встроенного ресурса " + resourceName);
                }
                var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                Directory.CreateDirectory(folder);
                using (var file = File.Create(filePath))
                {
                    resource.CopyTo(file);
                }
            }
            return filePath;
        }
    }
}
