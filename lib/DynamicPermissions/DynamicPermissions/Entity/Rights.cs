using System;

namespace DynamicPermissions.DynamicPermissions.Entity
{
    /// <summary>
    /// Права на модуль; маска прав - их сумма (младшие четыре бита).
    /// </summary>
    [Flags]
    public enum Rights
    {
        Create = 1,
        Edit = 2,
        Read = 4,
        Delete = 8
    }

    /// <summary>
    /// Имена прав в разделе "permissions" конфигурации; значения совпадают с Rights.
    /// </summary>
    [Flags]
    public enum RightTypes
    {
        Create = Rights.Create,
        Edit = Rights.Edit,
        Read = Rights.Read,
        Delete = Rights.Delete
    }
}
