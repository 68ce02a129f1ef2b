using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// 数据转换: the rows of a query as a list of models, each column written to the model's
    /// writable property of the same name (case ignored). Columns without a property and null
    /// values are skipped.
    /// </summary>
    public class ConvertHelper<T> where T : new()
    {
        public List<T> ConvertToList(DataTable dt)
        {
            List<T> list = new List<T>();
            if (dt == null) return list;
            foreach (DataRow row in dt.Rows)
            {
                T model = new T();
                foreach (DataColumn column in dt.Columns)
                {
                    PropertyInfo pi = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (pi == null || !pi.CanWrite || row[column] == DBNull.Value) continue;
                    Type type = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                    object value = type.IsEnum ? Enum.ToObject(type, Convert.ToInt32(row[column])) : Convert.ChangeType(row[column], type);
                    pi.SetValue(model, value, null);
                }
                list.Add(model);
            }
            return list;
        }
    }
}
