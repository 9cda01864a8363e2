// Stands in for Syncfusion.DataSource's DataSource: the filter and search text that pick the rows of a list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        public Predicate<object> Filter { get; set; }

        // Rows keep only items with a text property containing this text (case ignored).
        public string SearchExpression { get; set; }

        public IList<object> Apply(IEnumerable items)
        {
            var rows = items?.Cast<object>() ?? Enumerable.Empty<object>();
            if (Filter != null)
                rows = rows.Where(i => Filter(i));
            if (!string.IsNullOrEmpty(SearchExpression))
                rows = rows.Where(i => i != null && i.GetType().GetProperties()
                    .Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0)
                    .Any(p => (p.GetValue(i) as string)?.IndexOf(SearchExpression, StringComparison.OrdinalIgnoreCase) >= 0));
            return rows.ToList();
        }
    }
}
