using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb;
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Plain holder of one customer's defaults and limits. Nothing here validates or links the
    /// values, so each limit, default and flag is taken as given. The constructor sets nothing, so
    /// every reference property stays null until assigned. This includes HousesSettings,
    /// SetpointsTable and every RangeSettingViewModel. HousesSettings holds at most one
    /// IsolationHouseParameters per IsolationOfHouseKind; Dictionary.Add throws on a duplicate
    /// kind, while the indexer replaces the entry. Winter and summer values are separate
    /// properties, such as Tmin and TminSummer or prmBypassTminval and prmBypassTminvalSummer, and
    /// setting one never changes the other. IP address, mask, gateway and the night mode hours are
    /// kept as strings and are not parsed or checked in this class.
    /// </summary>
    public class CustomerSettings
    {
        /// <summary>
        /// Starts at 0. TypeReset stores any int without a range check or change notification.
        /// </summary>
        private int typeReset = 0;

        /// <summary>
		/// Свойство содержит ID заказчика.
		/// </summary>
		public int CustomerId { get; set; }

        /// <summary>
		/// Свойство содержит имя заказчика.
		/// </summary>
		public string CustomerName { get; set; }
        /// <summary>
        /// Словарь домов
        /// </summary>
        public Dictionary<IsolationOfHouseKind, IsolationHouseParameters> HousesSettings { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Порог температуры улицы ниже которого отключается вентиляция  
        /// </summary>
        public RangeSettingViewModel OutdorTempLimit { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Температура вытяжного воздуха, при которой угол смеси равен 0? 
        /// </summary>
        public RangeSettingViewModel ExhaustTempLowLimit { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Температура вытяжного воздуха, при которой угол смеси равен 90?  значения
        /// </summary>
        public RangeSettingViewModel ExhaustTempUpLimit { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Минимальная рабочая эффективность теплообменника 
        /// </summary>
        public RangeSettingViewModel MinEfficiency { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Минимальное допустимое время до старта процесса размораживания
        /// </summary>
        public RangeSettingViewModel MinTimeBeforeDefrost { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Длительность процесса размораживания 
        /// </summary>
        public RangeSettingViewModel MinDefrostTime { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Минимальный сигнал потребности
        /// </summary>
        public RangeSettingViewModel SetDemand { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Минимальный сигнал потребности
        /// </summary>
        public RangeSettingViewModel SetDemandSummer { get; set; }
        /// <summary>
        /// Таблица точек 
        /// </summary>
        public Table SetpointsTable { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Минимальный и Максимальный задел температуры (уставка обвода)
        /// </summary>
        public RangeSettingViewModel Tmin { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Минимальный и Максимальный задел температуры (уставка обвода)
        /// </summary>
        public RangeSettingViewModel Tmax { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Минимальный и Максимальный задел температуры (уставка обвода) лето
        /// </summary>
        public RangeSettingViewModel TminSummer { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Минимальный и Максимальный задел температуры (уставка обвода) лето
        /// </summary>
        public RangeSettingViewModel TmaxSummer { get; set; }
        /// <summary>
        /// Пределы и значения по умолчательнию для Таймаут для произвольного управления обводом (%)
        /// </summary>
        public RangeSettingViewModel ManualBypassTimeout { get; set; }
        /// <summary>
        /// признак есть ли обводной клапан
        /// </summary>
        public bool IsBypassInclude { get; set; }
        /// <summary>
        /// признак установлен ли сервопривод для сбалансирования расхода воздуха
        /// </summary>
        public bool IsServoflowInclude { get; set; }
        /// <summary>
        /// признак есть ли постабритель
        /// </summary>
        public bool IsPreheaterInclude { get; set; }
        /// <summary>
        /// Нижнее значение диапазона температуры САВ
        /// </summary>
        public RangeSettingViewModel SupplyAirTemp { get; set; }
        /// <summary>
        /// Нижнее модификатор значение диапазона температуры ВВ
        /// </summary>
        public RangeSettingViewModel ExtractAirTemp { get; set; }
        /// <summary>
        /// Потолок для заданной комнатной температуры.
        /// </summary>
        public RangeSettingViewModel RoomTemp { get; set; }

        public int TypeReset 
        {
            get { return typeReset; }
            set
            {
                typeReset = value;
            }
        }
        /// <summary>
        ///  Default smart filter calculated time, month 
        /// </summary>
        public double prmFilterDefaulTime { get; set; }
        /// <summary>
        ///  Начало недели в расписании работы вентиляции 
        /// </summary>
        public int prmWeek { get; set; }
        /// <summary>
        ///  Флаг, по которому менеджер управления выполняет или блокирует операцию Daylight saving time в ровно 02 hour
        /// </summary>
        public bool prmDayLightSavingTimeEnabled { get; set; }
        /// <summary>
        ///  YesNo - YES, если используется DHCP (dynamic IP address) or NO , если используется stick IP adress.
        /// </summary>
        public bool prmDHCPEN { get; set; }
        /// <summary>
        ///  Текущее значение параметра IP address.
        /// </summary>
        public string prmCurrentIPAddress { get; set; }
        /// <summary>
        ///  Значение IP адреса по умолчанию,
        /// </summary>
        public string prmDefaultIPAddress { get; set; }
        /// <summary>
        ///  Текущая маска для IP адреса.
        /// </summary>
        public string prmCurrentIPMask { get; set; }
        /// <summary>
        ///  Маска для IP адреса по умолчанию.
        /// </summary>
        public string prmDefaultIPMask { get; set; }
        /// <summary>
        ///  Gateway для IP адреса.
        /// </summary>
        public string prmCurrentIPGateway { get; set; }
        ///  Gateway по умолчанию для IP адреса. 
        public string prmDefaultIPGateway { get; set; }
        /// <summary>
        ///  Строка информации об инсталляции.
        /// </summary>
        public string prmSystemName { get; set; }
        /// <summary>
        ///  Значение минимальной температуры байпаса.
        /// </summary>
        public double prmBypassTminval { get; set; }
        /// <summary>
        ///  Значение м аксимальной температуры байпаса.
        /// </summary>
        public double prmBypassTmaxval { get; set; }
        /// <summary>
        ///  Значение тайм-аута для ручного трегулирования байпаса, 
        /// </summary>
        public double prmRamIdxBypassManualTimeout { get; set; }
        /// <summary>
        ///  Уставка влажности, максимальное значение которой не должно превышать 75%RH.
        /// </summary>
        public double prmRomIdxRhSetPointval { get; set; }
        /// <summary>
        /// Вход CO2 display units прибор установлен.
        /// </summary>
        public double prmPPM1Unit { get; set; }
        /// <summary>
        /// VOC display units
        /// </summary>
        public double prmPPM2Unit { get; set; }
        /// <summary>
        ///  External CO2 display unit
        /// </summary>
        public double prmPPM3Unit { get; set; }
        /// <summary>
        ///   External CO2 
        /// </summary>
        public double prmPPM1External { get; set; }
        /// <summary>
        /// External VOC
        /// </summary>
        public double prmPPM2External { get; set; }
        /// <summary>
        /// External VOC
        /// </summary>
        public double prmPPM3External { get; set; }
        /// <summary>
        /// Override DI activate under mode прибор установлен
        /// </summary>
        public int prmDI1OverrideUsingMode { get; set; }
        /// <summary>
        /// Override DI activate priority прибор установлен
        /// </summary>
        public double prmDI2OverrideUsingMode { get; set; }
        /// <summary>
        /// Температура приточного воздуха
        /// </summary>
        public RangeSettingViewModel prmRomIdxAfterHeaterT2SetPoint { get; set; }
        /// <summary>
        /// Минимальная температура наружнего воздуха
        /// </summary>
        public RangeSettingViewModel prmRomIdxAfterHeaterT3SetPoint { get; set; }
        /// <summary>
        /// Температура воздух на выходе из вентустановки.
        /// </summary>
        public RangeSettingViewModel prmRomIdxAfterHeaterT5SetPoint { get; set; }
        /// <summary>
        /// Режим ночного проветриания
        /// </summary>
        public bool prmNightModeEnable { get; set; }
        ///<summary>
        ///Час активации ночного проветривания 
        ///</summary>
        public string prmNightModeStart { get; set; }
        /// <summary>
        /// Час окончания ночного проветривания 
        /// </summary>
        public string prmNightModeEnd { get; set; }
        /// <summary>
        ///  Значение минимальной температуры байпаса.
        /// </summary>
        public double prmBypassTminvalSummer { get; set; }
        /// <summary>
        ///  Значение м аксимальной температуры байпаса.
        /// </summary>
        public double prmBypassTmaxvalSummer { get; set; }


        #region ctor

        /// <summary>
        ///  Класс, содержащий в себе все настройки вентиляционного стенда.
        /// </summary>
        public CustomerSettings()
        {

        }

        #endregion //ctor
    }
}
