namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>
    /// Представляет уровни потока воздуха, скорости вентилятора, 
    /// (ВТ воздушная скорость)
    ///
    /// В минимальном случае, пять уровней.
    /// 3.2.*  (WFS)                 
    ///
    /// </summary>
    public enum WeekProgramHourState : byte
    {
        /// <summary>
        /// недельная программа, ничего не происходит,
        /// в демо - режиме 4
        /// </summary>
        None = 0,

        /// <summary>
        /// the week program does nothing this hour, as None
        /// </summary>
        Off = None,

        /// <summary>
        /// 
        /// обороты вентилятора - шаг 1
        /// В демо - режиме 3
        /// </summary>
        FanStep1 = 1,

        /// <summary>
        /// 
        /// обороты вентилятора - шаг 2
        /// В демо - режиме 2
        /// </summary>
        FanStep2 = 2,

        /// <summary>
        /// the normal ventilation level, fan step 2 (the demo week program)
        /// </summary>
        Comfort = FanStep2,

        /// <summary>
        /// 
        /// обороты вентилятора - шаг 3
        /// В демо - режиме 1
        /// </summary>
        FanStep3 = 3,

        /// <summary>
        /// 
        /// обороты вентилятора - шаг 4
        /// В демо - режиме 0
        /// </summary>
        FanStep4 = 4,

        /// <summary>
        ///  недельная прогарамма, демандинг первого шага
        /// </summary>
        Demand1 = 5,

        /// <summary>
        /// Недельная програмая, демандинг второго шага
        /// </summary>
        Demand2 = 6,

        /// <summary>
        ///  недельная прогарамма, демандинг третьего шага
        /// </summary>
        Demand3 = 7,

        /// <summary>
        ///  недельная прогарамма, демандинг четвертого шага
        /// </summary>
        Demand4 = 8,

        /// <summary>
        ///  недельная прогарамма, демандинг пятого шага
        /// </summary>
        Demand5 = 9,

        /// <summary>
        /// Incorrect (10) sits just past Demand5. Values 0 to 4 are fan steps and 5 to 9 are demand
        /// steps, so subtracting 4 from a demand hour state gives the WeekProgramDemand number. The
        /// enum is byte-backed, so values above 10 are undeclared.
        /// </summary>
        Incorrect = 10
    }
}
