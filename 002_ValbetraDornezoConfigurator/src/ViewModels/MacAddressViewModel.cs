/*
 * Holds a MAC address as six bindable bytes, checks it against the all-zero and all-ones patterns,
 * and splits it across two 32-bit words for storage as a pair.
 */
using System;
using Valbetra.Dornezo.Core.Containers;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class MacAddressViewModel : ViewModelLocal
    {
        /// <summary>
        /// Data0 to Data5 hold the address in display order, Data0 first.
        /// </summary>
        private byte data0;
        private byte data1;
        private byte data2;
        private byte data3;
        private byte data4;
        private byte data5;

        /// <summary>
        /// Only Data1 to Data5 are examined: false when all five are 0x00 or all are 0xFF, whatever
        /// Data0 holds, and true otherwise.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (data1 == 0 && data2 == 0 && data3 == 0 && data4 == 0 && data5 == 0)
                {
                    return false;
                }

                if (data1 == 0xff && data2 == 0xff && data3 == 0xff && data4 == 0xff && data5 == 0xff)
                {
                    return false;
                }

                return true;
            }
        }

        public byte Data0
        {
            get { return data0; }
            set
            {
                data0 = value;
                RaisePropertyChanged("Data0");
            }
        }

        public byte Data1
        {
            get { return data1; }
            set
            {
                data1 = value;
                RaisePropertyChanged("Data1");
            }
        }

        public byte Data2
        {
            get { return data2; }
            set
            {
                data2 = value;
                RaisePropertyChanged("Data2");
            }
        }

        public byte Data3
        {
            get { return data3; }
            set
            {
                data3 = value;
                RaisePropertyChanged("Data3");
            }
        }

        public byte Data4
        {
            get { return data4; }
            set
            {
                data4 = value;
                RaisePropertyChanged("Data4");
            }
        }

        public byte Data5
        {
            get { return data5; }
            set
            {
                data5 = value;
                RaisePropertyChanged("Data5");
            }
        }

        /// <summary>
        /// First gets the two leading bytes in its low 16 bits and Second the remaining four, so
        /// 00:1A:2B:3C:4D:5E gives First 0x001A and Second 0x2B3C4D5E.
        /// </summary>
        public Pair<UInt32, UInt32> GetValue()
        {
            var v0 = Convert.ToByte(data0);
            var v1 = Convert.ToByte(data1);
            var v2 = Convert.ToByte(data2);
            var v3 = Convert.ToByte(data3);
            var v4 = Convert.ToByte(data4);
            var v5 = Convert.ToByte(data5);
            return new Pair<UInt32, UInt32>
            {
                Second = (UInt32)((v2 << 24) | (v3 << 16) | (v4 << 8) | v5),
                First = (UInt32)((v0 << 8) | v1),
            };
        }

        /// <summary>
        /// Inverse of GetValue; only the low 16 bits of First are used, the rest being dropped by
        /// the shift and mask. Each byte setter raises its own notification, Data2 to Data5 first.
        /// </summary>
        public void SetValue(Pair<UInt32, UInt32> data)
        {
            Data2 = (byte)(data.Second >> 24);
            Data3 = (byte)((data.Second >> 16) & 255);
            Data4 = (byte)((data.Second >> 8) & 255);
            Data5 = (byte)((data.Second & 255));
            Data0 = (byte)((data.First >> 8) & 255);
            Data1 = (byte)((data.First & 255));
        }
    }
}
