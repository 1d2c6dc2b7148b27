namespace Valbetra.Dornezo.Configurator.Models
{
    using System;

    /// <summary>
    /// Представляет компоненты, включенный ли исключенный
    /// из онлайн вычиселния для конкретной платы.
    /// 
    /// Текущие компоненты это
    /// - RHS
    /// - RHC
    /// 
    /// </summary>
    [Flags]
    public enum SwicthAorBState
    {
        /// <summary>
        /// ничего не активно
        /// </summary>
        None = 0x0,

        /// <summary>
        /// первый активен
        /// </summary>
        PositionA = 0x1,

        /// <summary>
        /// второй активен
        /// </summary>
        PositionB = 0x2,

        /// <summary>
        /// оба активны
        /// </summary>
        Bouth = 0x3
    }
}
