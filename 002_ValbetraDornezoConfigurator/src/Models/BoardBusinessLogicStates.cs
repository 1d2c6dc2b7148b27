namespace Valbetra.Dornezo.Configurator.Models
{
    #region Using Directives

    #endregion
    /// <summary>
    /// Бизнес-логические состояния устройства
    /// </summary>
    public enum BoardBusinessLogicStates
    {
        /// <summary>
        /// 0
        /// Состояние ожидание
        /// </summary>
        Standby,

        /// <summary>
        /// 1
        /// Ручное управление
        /// </summary>
        Manual,

        /// <summary>
        /// 2
        /// Управление по запросу
        /// </summary>
        Demand,

        /// <summary>
        /// 3
        /// Недельная программа
        /// </summary>
        WeekProgram,

        /// <summary>
        /// 4
        /// Поток в поток, Servoflow
        /// </summary>
        Servoflow,

        /// <summary>
        /// 5
        /// Away
        /// </summary>
        Away,

        /// <summary>
        /// 6
        /// Summer
        /// </summary>
        Summer,

        /// <summary>
        /// 7
        /// DI Override
        /// DI1
        /// </summary>
        DiOverride,

        /// <summary>
        /// 8
        /// BMS Override
        /// </summary>
        BmsOverride,

        /// <summary>
        /// 9
        /// Камин, Fireplace
        /// </summary>
        Fireplace,

        /// <summary>
        /// 10
        /// Установщик
        /// </summary>
        Installer,

        /// <summary>
        /// 11
        /// Аварийный 1
        /// </summary>
        FailSafe1,

        /// <summary>
        /// 12
        /// Аварийный 2
        /// </summary>
        FailSafe2,

        /// <summary>
        /// 13
        /// Аварийный 3
        /// </summary>
        FailOff,

        /// <summary>
        /// 14
        /// Defrost Off
        /// </summary>
        DefrostOff,

        /// <summary>
        /// 15
        /// Defrost
        /// </summary>
        Defrost,

        /// <summary>
        /// 16
        /// Night
        /// </summary>
        Night,

        /// <summary>
        /// 17
        /// Количество состояний
        /// </summary>
        AmountStates
    };
}
