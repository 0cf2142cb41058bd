/*
 * Holds the DataParameter constructor that the others reach.
 */
using System;

namespace SYNEVAN.FenraDex
{
    public partial class DataParameter
    {
        /// <summary>
        /// 其他构造函数都归到这里。未给类型时按值取类型（null 或 DBNull 为 string），
        /// 以便参数表能建出该列。
        /// </summary>
        public DataParameter(string name, int size, Type type, Direction direction, object value)
        {
            _Name = name;
            this.size = size;
            // For example, a null type with the value 42 gives typeof(int), and a null type with
            // DBNull.Value gives typeof(string); an explicit type is always kept.
            _Type = type ?? (value == null || value is DBNull ? typeof(string) : value.GetType());
            _Direction = direction;
            _Value = value;
        }
    }
}
