/*
 * Provides two helpers for view-model code: a typed column read from a DataRow that never throws,
 * and a way to get an empty ObservableCollection.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;

namespace TalmeLin.Utility
{
    public static class ViewModelExtensions
    {
        /// <summary>
        /// Null and DBNull give default(T). A value already of type T goes through Field&lt;T&gt;,
        /// and anything else through T's TypeDescriptor converter. Any failure also gives
        /// default(T): for T int, "42" gives 42 and "abc" gives 0.
        /// </summary>
        public static T ValueOrDefault<T>(this DataRow row, string columnName)
        {
            try
            {
                if (row[columnName] != null && row[columnName] != DBNull.Value)
                {
                    if (row[columnName] is T)
                    {
                        return row.Field<T>(columnName);
                    }
                    else
                    {
                        return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(row[columnName]);
                    }
                }
                else
                {
                    return default(T);
                }
            }
            catch (Exception) { return default(T); }
        }

        /// <summary>
        /// Returns a new empty collection and leaves the original untouched, so callers must assign
        /// the result.
        /// </summary>
        public static ObservableCollection<T> ClearAllItems<T>(this ObservableCollection<T> collection)
        {
            return new ObservableCollection<T>();
        }
    }
}
