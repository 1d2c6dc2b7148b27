namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// How the configurator may use a parameter. The schema itself only uses ReadOnly and
    /// ReadWrite; Writable is another name for ReadWrite.
    /// </summary>
    public enum ParameterAccess
    {
        ReadOnly,
        ReadWrite,
        Writable = ReadWrite
    }
}
