using System;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель представления записи журнала аварий.
    /// </summary>
    public class AlarmEntryViewModel : ViewModelLocal
    {
        /// <summary>
        /// Идентификатор события.
        /// </summary>
        public AlarmId ID { get; set; }

        /// <summary>
        /// Наименование события .
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Описание события.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Полное описание события.
        /// </summary>
        public string FullDescription { get; set; }

        /// <summary>
        /// Временная метка события.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Событие спряталась.
        /// </summary>
        public bool IsHide { get; set; }

        /// <summary>
        /// Событие спряталась. Перевод в строку.
        /// </summary>
        public string sIsHide
        {
            get
            {
                // Computed from IsHide on each read and taken from the localized resources. There
                // is no change notification, so a binding does not refresh when IsHide changes
                // later.
                if (IsHide)
                    return Resources.Alarms_true;
                return Resources.Alarms_false;
            }
        }
    }
}
