using System;

namespace Administration.Data.Utility
{
    /// <summary>
    /// Marks a record property that is not a sheet column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcelIgnoreAttribute : Attribute
    {
    }
}
