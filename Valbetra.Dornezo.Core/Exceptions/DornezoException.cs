namespace Valbetra.Dornezo.Core.Exceptions
{
  using System;

  /// <summary>
  /// An error of the application's own rules (bad settings file, a write the board did not take).
  /// </summary>
  public class DornezoException : Exception
  {
    public DornezoException(string message)
      : base(message)
    {
    }
  }
}
