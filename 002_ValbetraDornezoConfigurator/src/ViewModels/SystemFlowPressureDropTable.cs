/*
 * Wraps one set of flow/pressure-drop rows and builds two FlowPressureTable views of it, one
 * reading each row's Fan1 column and the other its Fan2 column.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class SystemFlowPressureDropTable
    {
       
        public SystemFlowPressureDropTable(params FlowPresDropTableRow[] data)
        {
            RawTableData = data;
            Fan1 = new FlowPressureTable(data, (row) => row.Fan1);
            Fan2 = new FlowPressureTable(data, (row) => row.Fan2);
        }

        public FlowPresDropTableRow[] RawTableData { get; }

        public FlowPressureTable Fan1 { get; }
        public FlowPressureTable Fan2 { get; }
    }
}
