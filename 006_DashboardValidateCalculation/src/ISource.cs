/*
 * Contract for reading an indicator's value for a date, or projecting its int–decimal pairs.
 */
using System;
using System.Collections.Generic;

namespace Dashboard.ValidateCalculation
{
    public interface ISource
    {
        decimal GetValue(string indicator, DateTime date);
        IEnumerable<T> TransformIndicatorPair<T>(string indicator, DateTime date, Func<int, decimal, T> selector);
    }
}
