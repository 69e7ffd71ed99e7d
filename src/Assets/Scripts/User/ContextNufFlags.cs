/// <summary>
/// Which contextual tutorial (NUF) prompts the user has been shown: one bit per ContextNUF value.
/// The server keeps the flags as one number (the bits), as (long)flags gives it.
/// </summary>
public class ContextNufFlags
{
    #region Constants
    public const int MaxFlags = 64;
    #endregion Constants

    #region Fields
    private long m_bits;
    #endregion Fields

    #region Properties
    public bool this[int index]
    {
        get { return index >= 0 && index < MaxFlags && (m_bits & (1L << index)) != 0; }
        set
        {
            if (index < 0 || index >= MaxFlags)
            {
                return;
            }

            if (value)
            {
                m_bits |= 1L << index;
            }
            else
            {
                m_bits &= ~(1L << index);
            }
        }
    }

    public bool this[ContextNUF step]
    {
        get { return this[(int)step]; }
        set { this[(int)step] = value; }
    }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Takes the flags from the server's number.
    /// </summary>
    public void LoadFromData(long bits)
    {
        m_bits = bits;
    }

    public static explicit operator long(ContextNufFlags flags)
    {
        return flags != null ? flags.m_bits : 0L;
    }
    #endregion Methods
}
