/*
 * Holds the figures shown for a history download: entry counts, poll interval and preformatted
 * start, end, load and interval text. Every setter stores the value and raises a change
 * notification, even when the value is unchanged.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public sealed class HistoryStatisticViewModel : ViewModelLocal
    {
        private int entryCount;

        private string startTime;
        private string endTime;
        private string interval;
        private string loadTime;
        private int intervalofpoll;

        private int maxCount;

        /// <summary>
        /// Also re-announces StrEntryCount, which is built from this value.
        /// </summary>
        public int MaxEntryCount
        {
            get { return maxCount; }
            set
            {
                maxCount = value;
                RaisePropertyChanged("MaxEntryCount");

                RaisePropertyChanged("StrEntryCount");
            }
        }
        /// <summary>
        /// StrEntryCount depends on this count as well, so it is re-announced.
        /// </summary>
        public int EntryCount
        {
            get
            {
                return entryCount;
            }
            set
            {
                entryCount = value;

                RaisePropertyChanged("EntryCount");
                RaisePropertyChanged("StrEntryCount");
            }
        }

        public int IntervalOfPoll
        {
            get
            {
                return intervalofpoll;
            }
            set
            {
                intervalofpoll= value;

                RaisePropertyChanged("IntervalOfPoll");
            }
        }

        /// <summary>
        /// Empty while EntryCount is 0; otherwise, e.g., 30 entries with MaxEntryCount 100 read "30
        /// of 100". The format is a fixed string, not taken from resources.
        /// </summary>
        public string StrEntryCount
        {
            get
            {
                if (EntryCount == 0)
                {
                    return "";
                }
                else
                {
                    return string.Format("{0} of {1}", EntryCount, MaxEntryCount);
                }

            }
        }

        /// <summary>
        /// Gives the remaining capacity, computed on each read: 100 − 30 gives 70. It goes negative
        /// when EntryCount exceeds MaxEntryCount.
        /// </summary>
        public int LeaveMessases
        {
            get
            {
                return MaxEntryCount - EntryCount;
            }
        }

        public string StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        public string EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        public string LoadTime
        {
            get
            {
                return loadTime;
            }
            set
            {
                loadTime = value;
                RaisePropertyChanged("LoadTime");
            }
        }

        public string Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
                RaisePropertyChanged("Interval");
            }
        }
    }
}
