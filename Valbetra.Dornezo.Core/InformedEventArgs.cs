namespace Valbetra.Dornezo.Core
{
  using System;

  /// <summary>
  /// Arguments of an application event. Events with data use a derived class.
  /// </summary>
  public class InformedEventArgs : EventArgs
  {
  }
}
