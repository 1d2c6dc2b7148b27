/*
 * One parameter for display and editing. It exposes its IRtdbRow and ParameterNames key, a
 * settable Range and validity flag, and text for the value, name, description and editor.
 */
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IParameterViewModel
    {
        bool IsSelected { get; set; }

        bool IsValid { get; set; }

        IRtdbRow Row { get; }

        ParameterNames ParamName { get; }

        Range Range { get; set; }

        string Description { get; }

        string Editor { get; set; }

        string Name { get; }

        string Value { get; }
    }
}
