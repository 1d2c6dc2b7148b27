using System;

namespace Valbetra.Dornezo.Configurator.Models
{
    #region Uses directives.

    #endregion

    /// <summary>
    /// Возможные компоненты, определяющие конфигурацию устройства
    /// </summary>
    [Flags]
    public enum BoardComponents
    {
        /// <summary> Default = 1
        /// 
        /// Вентилятор FP1
        /// </summary>
        Fp1 = 0x01,

        /// <summary> = 2
        /// Недельная программа, Week48 
        /// </summary>
        Week = 0x02,

        /// <summary> = 4
        /// Обходной клапан
        /// </summary>
        Bypass = 0x04,

        /// <summary> = 8
        /// Переключатель L/R
        /// </summary>
        LrSwitch = 0x08,

        /// <summary> = 16 (0x10)
        /// Внутренний, встроенный нагреватель, Пре-нагреватель
        /// </summary>
        IntPreheater = 0x10,

        /// <summary> = 32 (0x20)
        /// Поток в Поток
        /// </summary>
        Servoflow = 0x20,

        /// <summary> = 64 (0x40)
        /// Датчик относительной влажности
        /// </summary>
        RhSens = 0x40,

        /// <summary> = 128 (0x80)
        /// Датчик летучих органических веществ
        /// </summary>
        VocSens = 0x80,

        /// <summary> = 256 (0x100)
        /// Внешний переключатель, разъем X9
        /// </summary>
        ExtOverride = 0x100,

        /// <summary> = 512 (0x200)
        /// Модуль HAC1
        /// </summary>
        Hac1 = 0x200,

        /// <summary> = 1024 (0x400)
        /// Модуль HRC2
        /// </summary>
        Hrc2 = 0x400,

        /// <summary> = 2048 (0x800)
        /// УРУ порт настройки и диагностики
        /// </summary>
        PcTool = 0x800,

        /// <summary> = 4096 (0x1000)
        /// УРУ порт смартфонного приложения
        /// </summary>
        Apps = 0x1000,

        /// <summary> = 8192 (0x2000)
        /// ZigBee
        /// </summary>
        ZigBee = 0x2000,
    }
}
