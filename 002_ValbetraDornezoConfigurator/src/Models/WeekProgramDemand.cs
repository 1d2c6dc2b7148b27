namespace Valbetra.Dornezo.Configurator.Models
{

    /// <summary>
    /// Представляет уровни потока воздуха
    /// в скоростных режимах разрыва запроса воздуха
    /// </summary>
    public enum WeekProgramDemand
    {
        /// <summary>
        /// None is 0, so Demand1..Demand5 equal 1..5. In WeekProgramHourState the same steps are
        /// 5..9, so the two enums do not cast directly.
        /// </summary>
        None,

        /// <summary>
        /// программа - шаг демандиинга.Скорость воздуха 1
        /// </summary>
        Demand1,

        /// <summary>
        /// программа - скорость воздуха - шаг демандиинга 2
        /// </summary>
        Demand2,

        /// <summary>
        /// программа - шаг демандиинга.Скорость воздуха 3
        /// </summary>
        
        Demand3,

        /// <summary>
        /// программа - шаг демандиинга.Скорость воздуха 4
        /// </summary>
        Demand4,

        /// <summary>
        /// программа - шаг демандиинга.Скорость воздуха 5
        /// </summary>
        Demand5
    }
}
