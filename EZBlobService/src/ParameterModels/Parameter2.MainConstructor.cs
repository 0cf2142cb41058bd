using System;
using EZBlobService.Core;

namespace ParameterModels
{
    partial class Parameter2
    {
        /// <summary>
        /// The constructor every other overload chains to. When no type is given, the type is taken
        /// from the value (string for a null or DBNull value), so the parameter's column can be built.
        /// </summary>
        public Parameter2(string name, int size, Type type, Direction direction, object value)
        {
            m_ParameterId = name;
            m_Size = size;
            m_type = type ?? (value == null || value is DBNull ? typeof(string) : value.GetType());
            m_Direction = direction;
            m_Value = value;
        }
    }
}
