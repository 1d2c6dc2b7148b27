/*
 * Help screen contract that exposes only a read-only version string.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IHelpViewModel
    {
        string Version { get; }
    }
}
