namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// The schema entry of one parameter.
    /// </summary>
    public interface IRtdbConfigEntry
    {
        ParameterNames Parameter { get; }

        ParameterAccess Access { get; }

        ParameterTypes Type { get; }
    }
}
