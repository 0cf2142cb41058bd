/*
 * Holds one named parameter: its value, CLR type, maximum length, direction and a secrecy flag,
 * each exposed through a pair of get and set methods. The shown constructors all chain into the
 * five-argument constructor with Direction.Input and fill in DefaultSize when no size is given.
 */
using System;
using EZBlobService.Core;

namespace ParameterModels
{
    partial class Parameter2
    {
        /// <summary>
        /// Serves as the maximum length when a constructor takes no size; ParameterCollection
        /// applies it as MaxLength on string columns.
        /// </summary>
        const int DefaultSize = 1024;

        private string m_ParameterId;
        private Type m_type;
        private object m_Value;
        private bool m_IsSecrecy;
        private int m_Size;
        private Direction m_Direction;

        #region 方法...

        public string GetName()
        {
            return m_ParameterId;
        }
        public void SetName(string value)
        {
            m_ParameterId = value;
        }

        public Type GetValueType()
        {
            return m_type;
        }
        public void SetValueType(Type value)
        {
            m_type = value;
        }

        public object GetValue()
        {
            return m_Value;
        }
        public void SetValue(object value)
        {
            m_Value = value;
        }

        /// <summary>
        /// IsNullable and SetIsNullable read and write m_IsSecrecy, the flag that
        /// ParameterCollection.GetSummaryTable reports as IsSecrecy.
        /// </summary>
        public bool IsNullable()
        {
            return m_IsSecrecy;
        }
        public void SetIsNullable(bool value)
        {
            m_IsSecrecy = value;
        }

        public int GetMaxLength()
        {
            return m_Size;
        }
        public void SetMaxLength(int value)
        {
            m_Size = value;
        }

        public Direction GetDirection()
        {
            return m_Direction;
        }
        public void SetDirection(Direction value)
        {
            m_Direction = value;
        }

        public Parameter2(string name, int size, Type type, object value)
            : this(name, size, type, Direction.Input, value)
        {
        }

        public Parameter2(string name, Type type, object value)
            : this(name, DefaultSize, type, Direction.Input, value)
        {
        }

        /// <summary>
        /// No type is given here; the five-argument constructor takes it from the value.
        /// </summary>
        public Parameter2(string name, object value)
            : this(name, DefaultSize, null, Direction.Input, value)
        {
        }

        /// <summary>
        /// Sets the flag after the chained constructor finishes, so isSecrecy overrides whatever
        /// that constructor left in m_IsSecrecy.
        /// </summary>
        public Parameter2(string name, object value, bool isSecrecy)
            : this(name, DefaultSize, null, Direction.Input, value)
        {
            this.m_IsSecrecy = isSecrecy;
        }
        #endregion
    }
}
