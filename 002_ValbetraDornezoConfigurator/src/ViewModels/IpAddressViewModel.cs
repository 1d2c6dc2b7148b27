/*
 * Holds an IPv4 address as four bindable bytes, each setter raising its own change notification,
 * and converts between them and a packed 32-bit value in either byte order.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class IpAddressViewModel : ViewModelLocal
    {
        private byte data0;
        private byte data1;
        private byte data2;
        private byte data3;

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
        
        public UInt32 GetValue()
        {
            var v0 = Convert.ToByte(data0);
            var v1 = Convert.ToByte(data1);
            var v2 = Convert.ToByte(data2);
            var v3 = Convert.ToByte(data3);
            return (UInt32) ((v0 << 24) | (v1 << 16) | (v2 << 8) | v3);
        }

        /// <summary>
        /// Inverse of GetValue: 0xC0A8010A sets Data0 to Data3 to 192, 168, 1 and 10, raising four
        /// notifications.
        /// </summary>
        public void SetValue(uint val)
        {
            Data0 = (byte)(val >> 24);
            Data1 = (byte)((val >> 16) & 255);
            Data2 = (byte)((val >> 8) & 255);
            Data3 = (byte)((val & 255));
        }

        public void SetValue1(uint val)
        {
            Data3 = (byte)(val >> 24);
            Data2 = (byte)((val >> 16) & 255);
            Data1 = (byte)((val >> 8) & 255);
            Data0 = (byte)((val & 255));
        }
    }
}
