/*
 * Base for one section of the settings screen. It passes the section id to CitizenViewModel,
 * derives an upper-case title from that id, and records whether the section can be reset.
 * FirmwareVersion is set from outside, and the version fields give fixed numbers to compare it
 * with. OnReset is an empty hook that sections override.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Policy;
    using Properties;

    using NLog;

    public class SettingPartViewModel : CitizenViewModel
    {
        /// <summary>
        /// Readonly instance fields rather than constants, so they are read through an instance.
        /// </summary>
        public readonly uint Version269 = 0x245;
        public readonly uint Version277 = 0x24D;
        public readonly uint Version296 = 0x260;

        public readonly uint Version300 = 0x300;

        internal ResetSettingsAvailable ResetAvialable { get; }
        public string Title { get; }

        public uint FirmwareVersion { get; set; }

        public SettingPartViewModel(CitizenId id, ResetSettingsAvailable canReset)
             : base(id)
        {
            // ToUpper uses the current culture, so the title casing follows the running culture.
            Title = GetTitle(id).ToUpper();
            ResetAvialable = canReset;
        }

        /// <summary>
        /// Does nothing in the base class.
        /// </summary>
        public virtual void OnReset(){ }

        /// <summary>
        /// Maps each known section id to a localized title drawn from one of two resource sets.
        /// </summary>
        private static string GetTitle(CitizenId id)
        {
            switch (id)
            {
                case CitizenId.SettingWeekProg11: return Resources.SettingsTab_Parts_WeekProgTitle;
                case CitizenId.SettingFilter: return ResourcesUniq.SettingsTab_Parts_FilterTitle;
                case CitizenId.SettingDateTime: return ResourcesUniq.SettingsTab_Parts_DateTimeTitle;
                case CitizenId.SettingAfterheat: return ResourcesUniq.SettingsTab_Parts_AfterHeaterTitle;
                case CitizenId.SettingTcpIp: return Resources.SettingsTab_Parts_NetworkTitle;
                case CitizenId.SettingUnitType: return ResourcesUniq.SettingsTab_Parts_TypeTitle;
                case CitizenId.SettingUnitSettings: return ResourcesUniq.SettingsTab_Parts_UnitTitle;
                case CitizenId.SettingHouse :return Resources.SettingsTab_Parts_HouseTitle;
                case CitizenId.SettingBypass: return Resources.SettingsTab_Parts_BypassTitle;
                case CitizenId.SettingAutoSetpointDemand: return Resources.SettingsTab_Parts_DemandTitle;
                case CitizenId.SettingExternalOverride: return Resources.SettingsTab_Parts_ExtOverrideTitle;
                case CitizenId.SettingFanSteps: return ResourcesUniq.SettingsTab_Parts_FanStepsTitle;
                case CitizenId.SettingDefrost: return Resources.SettingsTab_Parts_DefrostTitle;
                case CitizenId.SettingNightMode: return ResourcesUniq.SettingsTab_Parts_NightModeTitle;
                case CitizenId.SettingFireDumper: return Resources.SettingsTab_Parts_FPC;
                case CitizenId.SettingPlot:return Resources.SettingsTab_Parts_plot;
                case CitizenId.SettingComfortTemperature: return Resources.SettingTab_ComfortTemperature; 
                // Unknown ids still get a title: a warning is logged and the enum name is used,
                // which the constructor then upper-cases.
                default:
                    LogManager.GetCurrentClassLogger().Warn("Title of settings part not support.");
                    return id.ToString();
            }
        }
    }
}
