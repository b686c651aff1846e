/*
 * Turns string grid filter values into typed values for the debtor report. Field names pass
 * through unchanged, and CastValue picks a conversion per field. Numeric fields are parsed, and a
 * parse failure is rethrown with the raw value in the message; unknown fields throw.
 */
using Linq.Kendo.Filters;
using System;

namespace Dashboard.DB.Models.Reports
{
    public class DebitoreConvertFilter : ConvertFilter
    {
        public override string CastFieldName(string fieldName)
        {
            return fieldName;
        }

        /// <summary>
        /// Example: Field dayLimit with Value 30 returns int 30, while 30x throws an exception that
        /// keeps the inner FormatException.
        /// </summary>
        public override object CastValue(GridFilter el)
        {
            switch (el.Field)
            {
                case "name":
                    return el.Value;
                case "dayLimit":
                    {
                        try
                        {
                            return int.Parse(el.Value);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(string.Format("Ошибка при преобразовании Лимит, дни {0}", el.Value), ex);
                        }
                        
                    }
                case "LimitSum":
                case "debtSum":
                case "AllSum":
                    {
                        try
                        {
                            // decimal.Parse uses the current culture, so whether 1,5 or 1.5 parses
                            // depends on the thread's culture.
                            return decimal.Parse(el.Value);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(string.Format("Ошибка при преобразовании одной из сумм {0}", el.Value), ex);
                        }
                        
                    }
                case "tp":
                case "IncomingNumber":
                case "supervizer":
                    return el.Value;
                // A field not listed fails the whole conversion instead of being ignored.
                default:
                    throw new Exception(string.Format("Не предусмотренное поле {0} со значением {1}", el.Field, el.Value));
                    
            }
        }

        
    }
    
}
