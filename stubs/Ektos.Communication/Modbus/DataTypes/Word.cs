// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): one 16-bit
// Modbus register value.
namespace Ektos.Communication.Modbus.DataTypes
{
  /// <summary>
  /// Converts implicitly to ushort only: a further implicit conversion (e.g. to a program type)
  /// would make calls that pass Words to ushort overloads ambiguous.
  /// </summary>
  public struct Word
  {
    private readonly ushort _value;

    /// <summary>
    /// Keeps the low 16 bits.
    /// </summary>
    public Word(int value)
    {
      _value = unchecked((ushort)value);
    }

    public Word(ushort value)
    {
      _value = value;
    }

    public ushort Value => _value;

    public static implicit operator ushort(Word word)
    {
      return word._value;
    }
  }
}
