/*
 * Edits the controller's network settings: address, gateway, mask, DHCP flag and MAC. It keeps
 * three sets of IPv4 view models, live values, default values and a reset set, fed by DataManager
 * handlers attached in SetDepending, and the NIp, NGateway and NMask properties choose which set
 * the view shows from IsDhcp and bReset. GetRtdbData writes the reset set if one is pending, else
 * the default set, plus DHCP and MAC, while OnApply only raises ApplyDhcp with the DHCP flag.
 * ResetNetworkSetting loads the reset set from address strings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Unity;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class NetworkSettingsViewModel : ViewModelLocal, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings systemSettings;
        /// <summary>
        /// Set by ResetNetworkSetting and cleared by the next GetRtdbData or OnApply. While it is
        /// set, the N properties show the reset set, which GetRtdbData writes.
        /// </summary>
        private bool bReset;
        private bool isDhcp;
        /// <summary>
        /// Default set: filled from the DefIpAddr, DefMask and DefGateway handlers and replaceable
        /// through the N property setters; shown when DHCP is off and written by GetRtdbData
        /// outside a reset.
        /// </summary>
        private IpAddressViewModel dgwvm;
        private IpAddressViewModel dipvm;
        private IpAddressViewModel dmvm;
        /// <summary>
        /// Live set, filled from the IpAddr, Mask and Gateway handlers; shown only while DHCP is on
        /// and never written back.
        /// </summary>
        private readonly IpAddressViewModel gwvm;
        private readonly IpAddressViewModel ipvm;
        private readonly IpAddressViewModel mvm;
        /// <summary>
        /// Reset set, filled only by ResetNetworkSetting.
        /// </summary>
        private readonly IpAddressViewModel rgwvm;
        private readonly IpAddressViewModel ripvm;
        private readonly IpAddressViewModel rmvm;
        /// <summary>
        /// Parameters this view reads and writes; GetRtdbData returns values for the same six
        /// names.
        /// </summary>
        private readonly IEnumerable<ParameterNames> depends = new[]
            {
                ParameterNames.InCscaniaddr,
                ParameterNames.InCscaniGW,
                ParameterNames.InCscanimask,
                ParameterNames.InCscanidhcp,
                ParameterNames.InnetMACMSB,
                ParameterNames.InnetMACLSB
            };
        public bool IsDhcp
        {
            get { return isDhcp; }
            // The N getters depend on isDhcp, so all three are re-announced whenever it is set.
            set
            {
                isDhcp = value;
                RaisePropertyChanged("IsDhcp");
                RaisePropertyChanged("NIp");
                RaisePropertyChanged("NGateway");
                RaisePropertyChanged("NMask");
            }
        }
        /// <summary>
        /// While bReset is set this returns the reset gateway. Otherwise it returns the live gateway
        /// with DHCP on and the default gateway with DHCP off. The setter only replaces the default
        /// instance.
        /// </summary>
        public IpAddressViewModel NGateway
        {
            get
            {
                if (true == isDhcp || true == bReset)
                {
                    if (true == bReset)
                    {
                        return rgwvm;
                    }

                    return gwvm;
                }

                return dgwvm;
            }
            set
            {
                dgwvm = value;
                RaisePropertyChanged("NGateway");
            }
        }
        /// <summary>
        /// Same selection as NGateway, over the reset, live and default address view models.
        /// </summary>
        public IpAddressViewModel NIp
        {
            get
            {
                if (true == isDhcp || true == bReset)
                {
                    if (true == bReset)
                    {
                        return ripvm;
                    }

                    return ipvm;
                }

                return dipvm;
            }
            set
            {
                dipvm = value;
                RaisePropertyChanged("NIp");
            }
        }
        /// <summary>
        /// Same selection as NGateway, over the mask view models.
        /// </summary>
        public IpAddressViewModel NMask
        {
            get
            {
                if (true == isDhcp || true == bReset)
                {
                    if (true == bReset)
                    {
                        return rmvm;
                    }

                    return mvm;
                }

                return dmvm;
            }
            set
            {
                dmvm = value;
                RaisePropertyChanged("NMask");
            }
        }
        /// <summary>
        /// Set once in the constructor and updated in place by the MAC handler.
        /// </summary>
        public MacAddressViewModel NMac { get; private set; }

        public NetworkSettingsViewModel()
        {
            isDhcp = false;
            mvm = new IpAddressViewModel();
            ipvm = new IpAddressViewModel();
            gwvm = new IpAddressViewModel();
            NMac = new MacAddressViewModel();
            dmvm = new IpAddressViewModel();
            dipvm = new IpAddressViewModel();
            dgwvm = new IpAddressViewModel();
            rmvm = new IpAddressViewModel();
            ripvm = new IpAddressViewModel();
            rgwvm = new IpAddressViewModel();
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
        }

        /// <summary>
        /// Must run before any RTDB values reach the view models; until then every address reads
        /// 0.0.0.0.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachHandlers(dataManager.IpAddr, dataManager.Mask, dataManager.Gateway, dataManager.Dhcp, dataManager.MacAddress
                        , dataManager.DefIpAddr, dataManager.DefMask, dataManager.DefGateway);
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            return depends;
        }
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // The MAC is read once and written as two words: InnetMACMSB gets the top two bytes
            // and InnetMACLSB the last four.
            var mac = NMac.GetValue();
            // A pending reset writes the reset set and clears the flag, so a later call falls back
            // to the default set.
            if (true == bReset)
            {
                bReset = false;

                return new[]
                {
                    new ParameterRawData(ParameterNames.InCscaniaddr, RtdbDataConverter.ToRaw(ripvm.GetValue())),
                    new ParameterRawData(ParameterNames.InCscaniGW, RtdbDataConverter.ToRaw(rgwvm.GetValue())),
                    new ParameterRawData(ParameterNames.InCscanimask, RtdbDataConverter.ToRaw(rmvm.GetValue())),
                    new ParameterRawData(ParameterNames.InCscanidhcp, RtdbDataConverter.ToRaw((UInt32)(true == isDhcp ? 1 : 0))),
                    new ParameterRawData(ParameterNames.InnetMACMSB, RtdbDataConverter.ToRaw(mac.First)),
                    new ParameterRawData(ParameterNames.InnetMACLSB, RtdbDataConverter.ToRaw(mac.Second))
                };
            }

            // Outside a reset the default set is written even when DHCP is on; the live addresses
            // are not sent. The DHCP flag goes out as 1 or 0.
            bReset = false;
            return new[]
            {
                new ParameterRawData(ParameterNames.InCscaniaddr, RtdbDataConverter.ToRaw(dipvm.GetValue())),
                new ParameterRawData(ParameterNames.InCscaniGW, RtdbDataConverter.ToRaw(dgwvm.GetValue())),
                new ParameterRawData(ParameterNames.InCscanimask, RtdbDataConverter.ToRaw(dmvm.GetValue())),
                new ParameterRawData(ParameterNames.InCscanidhcp, RtdbDataConverter.ToRaw((UInt32)(true == isDhcp ? 1 : 0))),
                new ParameterRawData(ParameterNames.InnetMACMSB, RtdbDataConverter.ToRaw(mac.First)),
                new ParameterRawData(ParameterNames.InnetMACLSB, RtdbDataConverter.ToRaw(mac.Second))
            };
        }

        public event Action<IEnumerable<ParameterRawData>> ApplyDhcp;

        /// <summary>
        /// Sends only the DHCP flag, through ApplyDhcp, and drops any pending reset so the N
        /// properties select by IsDhcp again on their next read.
        /// </summary>
        public void OnApply()
        {
            if (true == bReset)
            {
                bReset = false;
            }

            var data = new[]
            {
                new ParameterRawData(ParameterNames.InCscanidhcp, RtdbDataConverter.ToRaw((UInt32)(true == isDhcp ? 1 : 0))),
            };

            OnApplyDhcp(data);
        }

        /// <summary>
        /// If a string is null or malformed, IPAddress.Parse throws after bReset is already set,
        /// leaving earlier reset values in place.
        /// </summary>
        public void ResetNetworkSetting( bool EnaDhcp, string CurrentIPAddress, string CurrentIPMask, string CurrentIPGateway )
        {
            bReset = true;

            ripvm.SetValue1(BitConverter.ToUInt32(IPAddress.Parse(CurrentIPAddress).GetAddressBytes(), 0));
            rmvm.SetValue1(BitConverter.ToUInt32(IPAddress.Parse(CurrentIPMask).GetAddressBytes(), 0));
            rgwvm.SetValue1(BitConverter.ToUInt32(IPAddress.Parse(CurrentIPGateway).GetAddressBytes(), 0));

            // Set after bReset, so the notifications raised by IsDhcp already return the reset
            // set.
            IsDhcp = EnaDhcp;

            RaisePropertyChanged("IsDhcp");
            RaisePropertyChanged("NIp");
            RaisePropertyChanged("NGateway");
            RaisePropertyChanged("NMask");
        }

        /// <summary>
        /// Each handler copies its RTDB value into the matching view model whenever it changes:
        /// live addresses to the live set, Def values to the default set, the MAC to NMac, and DHCP
        /// to IsDhcp, where any nonzero value means on.
        /// </summary>
        private void AttachHandlers(UIntRtdbDataHandler ipaddr, UIntRtdbDataHandler mask, UIntRtdbDataHandler gateway, UIntRtdbDataHandler dhcp
                                  , MacAddressRtdbDataHandler macAddress, UIntRtdbDataHandler defipaddr, UIntRtdbDataHandler defmask, UIntRtdbDataHandler defgateway)
        {
            ipaddr.Changed += () =>
            {
                ipvm.SetValue(ipaddr.Value);
            };
            mask.Changed += () =>
            {
                mvm.SetValue(mask.Value);
            };
            gateway.Changed += () =>
            {
                gwvm.SetValue(gateway.Value);
            };
            dhcp.Changed += () =>
            {
                IsDhcp = (dhcp.Value != 0);
            };
            macAddress.Changed += () =>
            {
                NMac.SetValue(macAddress.Value);
            };
            defipaddr.Changed += () =>
            {
                dipvm.SetValue(defipaddr.Value);
            };
            defmask.Changed += () =>
            {
                dmvm.SetValue(defmask.Value);
            };
            defgateway.Changed += () =>
            {
                dgwvm.SetValue(defgateway.Value);
            };
        }

        /// <summary>
        /// Copies the delegate first so a subscriber removed between the check and the call cannot
        /// cause a null call; with no subscribers nothing happens.
        /// </summary>
        private void OnApplyDhcp(IEnumerable<ParameterRawData> parameterNames)
        {
            var handler = ApplyDhcp;
            if (handler != null)
            {
                handler(parameterNames);
            }
        }
    }
}
