/*
 * Copies any sequence into a new ObservableCollection, adding items one at a time in enumeration
 * order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MiniPOS.Extensions
{
    public static class ObservableExtension
    {
        public static ObservableCollection<TSource> ToObservableCollection<TSource>(this IEnumerable<TSource> source)
        {
            ObservableCollection<TSource> collection = new ObservableCollection<TSource>();
            // The source is enumerated once; a null source throws NullReferenceException here.
            foreach (var item in source)
            {
                collection.Add(item);
            }
            return collection;
        }
    }
}
