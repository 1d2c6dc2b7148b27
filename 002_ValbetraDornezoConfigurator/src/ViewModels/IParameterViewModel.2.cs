/*
 * One database parameter for display and editing: name, value text, Range, editor, validity and
 * selection flags, and the underlying IRtdbRow.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Rtdb;
    using Valbetra.Dornezo.Rtdb.Models;
    
    public interface IParameterViewModel
    {
        ParameterNames ParamName { get; }
        string Name { get; }
        string Value { get; }
        /// <summary>
        /// Range, Editor and IsValid are all settable, so nothing here ties validity to the range.
        /// </summary>
        Range Range { get; set; }
        string Editor { get; set; }
        bool IsValid { get; set; }
        bool IsSelected { get; set; }
        IRtdbRow Row { get; }
        string Description { get; }
    }
}
