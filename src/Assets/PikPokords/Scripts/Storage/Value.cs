using System;
using System.Globalization;
using System.IO;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// One stored value of the key-value storage: a string, bool or number, kept with its type so that
    /// it reads back as it was written. Converts to and from the plain types.
    /// </summary>
    public class Value : IConvertible, IEquatable<Value>
    {
        #region Fields

        private readonly object m_value;
        private readonly TypeCode m_typeCode;

        #endregion

        #region Construction

        public Value(IConvertible value)
        {
            m_value = value;
            m_typeCode = (value != null) ? value.GetTypeCode() : TypeCode.Empty;
        }

        /// <summary>Wraps a plain value (a Value is kept as it is).</summary>
        public static Value Create(IConvertible value)
        {
            Value existing = value as Value;
            return existing ?? new Value(value);
        }

        public static implicit operator Value(string value) { return new Value(value); }
        public static implicit operator Value(bool value) { return new Value(value); }
        public static implicit operator Value(int value) { return new Value(value); }
        public static implicit operator Value(long value) { return new Value(value); }
        public static implicit operator Value(float value) { return new Value(value); }
        public static implicit operator Value(double value) { return new Value(value); }

        public static implicit operator string(Value value) { return (value != null) ? value.ToString() : null; }
        public static explicit operator bool(Value value) { return value != null && value.ToBoolean(null); }
        public static explicit operator int(Value value) { return (value != null) ? value.ToInt32(null) : 0; }
        public static explicit operator long(Value value) { return (value != null) ? value.ToInt64(null) : 0L; }
        public static explicit operator float(Value value) { return (value != null) ? value.ToSingle(null) : 0.0f; }
        public static explicit operator double(Value value) { return (value != null) ? value.ToDouble(null) : 0.0; }

        #endregion

        #region Public Methods

        /// <summary>The value as T (a string, bool, number or enum).</summary>
        public T ToType<T>() where T : IConvertible
        {
            return (T)ToType(typeof(T), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        public bool Equals(Value other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            return m_typeCode == other.m_typeCode && Equals(m_value, other.m_value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Value);
        }

        public override int GetHashCode()
        {
            return (m_value != null) ? m_value.GetHashCode() : 0;
        }

        #endregion

        #region Serialisation

        /// <summary>Writes the value with its type.</summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write((byte)m_typeCode);
            switch (m_typeCode)
            {
                case TypeCode.Empty:
                case TypeCode.DBNull:
                    break;
                case TypeCode.Boolean: writer.Write((bool)m_value); break;
                case TypeCode.Char: writer.Write((char)m_value); break;
                case TypeCode.SByte: writer.Write((sbyte)m_value); break;
                case TypeCode.Byte: writer.Write((byte)m_value); break;
                case TypeCode.Int16: writer.Write((short)m_value); break;
                case TypeCode.UInt16: writer.Write((ushort)m_value); break;
                case TypeCode.Int32: writer.Write((int)m_value); break;
                case TypeCode.UInt32: writer.Write((uint)m_value); break;
                case TypeCode.Int64: writer.Write((long)m_value); break;
                case TypeCode.UInt64: writer.Write((ulong)m_value); break;
                case TypeCode.Single: writer.Write((float)m_value); break;
                case TypeCode.Double: writer.Write((double)m_value); break;
                case TypeCode.Decimal: writer.Write((decimal)m_value); break;
                case TypeCode.DateTime: writer.Write(((DateTime)m_value).ToBinary()); break;
                default: writer.Write(Convert.ToString(m_value, CultureInfo.InvariantCulture)); break;
            }
        }

        /// <summary>Reads a value written by Write.</summary>
        public static Value Read(BinaryReader reader)
        {
            TypeCode typeCode = (TypeCode)reader.ReadByte();
            switch (typeCode)
            {
                case TypeCode.Empty:
                case TypeCode.DBNull:
                    return new Value(null);
                case TypeCode.Boolean: return new Value(reader.ReadBoolean());
                case TypeCode.Char: return new Value(reader.ReadChar());
                case TypeCode.SByte: return new Value(reader.ReadSByte());
                case TypeCode.Byte: return new Value(reader.ReadByte());
                case TypeCode.Int16: return new Value(reader.ReadInt16());
                case TypeCode.UInt16: return new Value(reader.ReadUInt16());
                case TypeCode.Int32: return new Value(reader.ReadInt32());
                case TypeCode.UInt32: return new Value(reader.ReadUInt32());
                case TypeCode.Int64: return new Value(reader.ReadInt64());
                case TypeCode.UInt64: return new Value(reader.ReadUInt64());
                case TypeCode.Single: return new Value(reader.ReadSingle());
                case TypeCode.Double: return new Value(reader.ReadDouble());
                case TypeCode.Decimal: return new Value(reader.ReadDecimal());
                case TypeCode.DateTime: return new Value(DateTime.FromBinary(reader.ReadInt64()));
                default: return new Value(reader.ReadString());
            }
        }

        #endregion

        #region IConvertible

        public TypeCode GetTypeCode() { return m_typeCode; }

        public bool ToBoolean(IFormatProvider provider)
        {
            if (m_value == null)
            {
                return false;
            }
            string text = m_value as string;
            if (text != null)
            {
                bool result;
                if (bool.TryParse(text, out result))
                {
                    return result;
                }
                double number;
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number != 0.0;
            }
            return Convert.ToBoolean(m_value, CultureInfo.InvariantCulture);
        }

        public char ToChar(IFormatProvider provider) { return m_value == null ? '\0' : Convert.ToChar(m_value, CultureInfo.InvariantCulture); }
        public sbyte ToSByte(IFormatProvider provider) { return m_value == null ? (sbyte)0 : Convert.ToSByte(m_value, CultureInfo.InvariantCulture); }
        public byte ToByte(IFormatProvider provider) { return m_value == null ? (byte)0 : Convert.ToByte(m_value, CultureInfo.InvariantCulture); }
        public short ToInt16(IFormatProvider provider) { return m_value == null ? (short)0 : Convert.ToInt16(m_value, CultureInfo.InvariantCulture); }
        public ushort ToUInt16(IFormatProvider provider) { return m_value == null ? (ushort)0 : Convert.ToUInt16(m_value, CultureInfo.InvariantCulture); }
        public int ToInt32(IFormatProvider provider) { return m_value == null ? 0 : Convert.ToInt32(m_value, CultureInfo.InvariantCulture); }
        public uint ToUInt32(IFormatProvider provider) { return m_value == null ? 0u : Convert.ToUInt32(m_value, CultureInfo.InvariantCulture); }
        public long ToInt64(IFormatProvider provider) { return m_value == null ? 0L : Convert.ToInt64(m_value, CultureInfo.InvariantCulture); }
        public ulong ToUInt64(IFormatProvider provider) { return m_value == null ? 0UL : Convert.ToUInt64(m_value, CultureInfo.InvariantCulture); }
        public float ToSingle(IFormatProvider provider) { return m_value == null ? 0.0f : Convert.ToSingle(m_value, CultureInfo.InvariantCulture); }
        public double ToDouble(IFormatProvider provider) { return m_value == null ? 0.0 : Convert.ToDouble(m_value, CultureInfo.InvariantCulture); }
        public decimal ToDecimal(IFormatProvider provider) { return m_value == null ? 0m : Convert.ToDecimal(m_value, CultureInfo.InvariantCulture); }
        public DateTime ToDateTime(IFormatProvider provider) { return m_value == null ? DateTime.MinValue : Convert.ToDateTime(m_value, CultureInfo.InvariantCulture); }

        public string ToString(IFormatProvider provider)
        {
            return (m_value == null) ? string.Empty : Convert.ToString(m_value, CultureInfo.InvariantCulture);
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == typeof(Value) || conversionType == typeof(object) || conversionType == typeof(IConvertible))
            {
                return this;
            }
            if (conversionType == typeof(string))
            {
                return ToString(provider);
            }
            if (conversionType == typeof(bool))
            {
                return ToBoolean(provider);
            }
            if (conversionType.IsEnum)
            {
                return Enum.ToObject(conversionType, ToInt64(provider));
            }
            if (m_value == null)
            {
                return conversionType.IsValueType ? Activator.CreateInstance(conversionType) : null;
            }
            return Convert.ChangeType(m_value, conversionType, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
