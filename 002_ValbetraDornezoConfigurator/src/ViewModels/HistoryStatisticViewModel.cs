/*
 * Holds history log statistics for binding: entry counts, poll interval and time strings. Each
 * setter raises its own change notification even when the value is unchanged. The count setters
 * also refresh the combined StrEntryCount text.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public sealed class HistoryStatisticViewModel : ViewModelLocal
    {
        #region Private fields

        private int entryCount;
        private int intervalofpoll;
        private int maxCount;
        private string endTime;
        private string interval;
        private string loadTime;
        private string startTime;

        #endregion Private fields

        #region Public properties

        public int EntryCount
        {
            get { return entryCount; }
            set
            {
                // StrEntryCount is raised as well because its text is built from this count.
                entryCount = value;
                RaisePropertyChanged(nameof(EntryCount));
                RaisePropertyChanged(nameof(StrEntryCount));
            }
        }

        public int IntervalOfPoll
        {
            get { return intervalofpoll; }
            set
            {
                intervalofpoll = value;
                RaisePropertyChanged(nameof(IntervalOfPoll));
            }
        }

        public int LeaveMessases
        {
            get
            {
                // Computed on every read; for example, 1000 maximum and 250 used gives 750. The
                // result goes negative when EntryCount exceeds MaxEntryCount, and no setter raises
                // a change for this property.
                return MaxEntryCount - EntryCount;
            }
        }

        public int MaxEntryCount
        {
            get { return maxCount; }
            set
            {
                maxCount = value;
                RaisePropertyChanged(nameof(MaxEntryCount));
                RaisePropertyChanged(nameof(StrEntryCount));
            }
        }

        public string EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                RaisePropertyChanged(nameof(EndTime));
            }
        }

        public string Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                RaisePropertyChanged(nameof(Interval));
            }
        }

        public string LoadTime
        {
            get { return loadTime; }
            set
            {
                loadTime = value;
                RaisePropertyChanged(nameof(LoadTime));
            }
        }

        public string StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                RaisePropertyChanged(nameof(StartTime));
            }
        }

        public string StrEntryCount
        {
            get
            {
                // An empty string stands for "no entries" rather than "0 of N".
                if (EntryCount == 0)
                    return "";

                // For example, 250 entries out of 1000 gives "250 of 1000".
                return string.Format("{0} of {1}", EntryCount, MaxEntryCount);
            }
        }

        #endregion Public properties
    }
}
