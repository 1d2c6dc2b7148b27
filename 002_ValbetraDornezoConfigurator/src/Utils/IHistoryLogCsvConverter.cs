/*
 * Writes history storage contents as CSV text into a StringBuilder. An overload also takes a chart
 * view model.
 */
namespace Valbetra.Dornezo.Configurator.Utils
{
    #region Using Directives.

    using System.Text;
    using Rtdb.Logs;
    using ViewModels;
    #endregion

    public interface IHistoryLogCsvConverter
    {
        StringBuilder Convert(IHistoryStorage storage);

        StringBuilder Convert(IHistoryStorage storage, ChartViewModel chart);
    }
}
