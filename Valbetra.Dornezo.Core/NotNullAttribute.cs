namespace Valbetra.Dornezo.Core
{
  using System;

  /// <summary>
  /// Marks a parameter that must not be null. Only a note for the reader; nothing checks it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class NotNullAttribute : Attribute
  {
  }
}
