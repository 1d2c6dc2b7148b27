namespace Valbetra.Dornezo.Core
{
  /// <summary>
  /// Values of the customer settings' reset type: a factory reset, or a reset to the customer's
  /// own defaults.
  /// </summary>
  public static class ResetType
  {
    public const int Factory = 0;

    public const int Customer = 1;
  }
}
