/*
 * Holds three fixed label tables that map chart axis positions 0 to 17 to display text, read by
 * the axis converters and axis view models. Each entry pairs a label with a numeric position, and
 * AxisValueToLabelConverter picks the entry whose position lies within 0.1 of a plotted value. The
 * end positions 0 and 17 carry empty text, so the axis edges show no label instead of the
 * converter's fallback text. Between the ends, labels repeat in fixed cycles along the axis.
 */
using ResourcesCore = Valbetra.Dornezo.Configurator.Properties.Resources;
using ResourcesUniq = Valbetra.Dornezo.Configurator.Properties.ResourcesUniq;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public static class AxisDefine
   {
      /// <summary>
      /// Bypass state labels in groups of four: closed, closing, opening, opened.
      /// ChartDataFactory.NormalBypassBool turns raw states 0, 32, 64 and 255 into 1, 2, 3 and 4,
      /// which land on the first group. Any other raw state yields 0 and so an empty label.
      /// </summary>
      public static AxisLabels[] BypassAxis { get; } = new[]
      {
         new AxisLabels(string.Empty,                                0),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassClosedTitle,   1),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassClosingTitle,  2),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassOpeningTitle,  3),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassOpenedTitle,   4),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassClosedTitle,   5),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassClosingTitle,  6),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassOpeningTitle,  7),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassOpenedTitle,   8),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassClosedTitle,   9),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassClosingTitle,  10),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassOpeningTitle,  11),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassOpenedTitle,   12),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassClosedTitle,   13),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassClosingTitle,  14),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassOpeningTitle,  15),
         new AxisLabels(ResourcesUniq.BypassSettings_BypassOpenedTitle,   16),

         new AxisLabels(string.Empty,                                17)
      };

      /// <summary>
      /// Off and on alternate from 1 to 16, with odd positions off and even positions on.
      /// ChartDataFactory.NormalizeData adds a base offset to 0 or 1, so HALByp_F plots at 3 or 4,
      /// HALByp_R at 5 or 6, HALDI1 at 9 or 10 and HALDI2 at 11 or 12, and each reads off or on
      /// here.
      /// </summary>
      public static AxisLabels[] DigitalAxis { get; } = new[]
      {
         new AxisLabels(string.Empty,                                    0),
         new AxisLabels(ResourcesCore.Axis_DigLabels_Off,   1),
         new AxisLabels(ResourcesCore.Axis_DigLabels_On,    2),
         new AxisLabels(ResourcesCore.Axis_DigLabels_Off,   3),
         new AxisLabels(ResourcesCore.Axis_DigLabels_On,    4),
         new AxisLabels(ResourcesCore.Axis_DigLabels_Off,   5),
         new AxisLabels(ResourcesCore.Axis_DigLabels_On,    6),
         new AxisLabels(ResourcesCore.Axis_DigLabels_Off,   7),
         new AxisLabels(ResourcesCore.Axis_DigLabels_On,    8),
         new AxisLabels(ResourcesCore.Axis_DigLabels_Off,   9),
         new AxisLabels(ResourcesCore.Axis_DigLabels_On,    10),
         new AxisLabels(ResourcesCore.Axis_DigLabels_Off,   11),
         new AxisLabels(ResourcesCore.Axis_DigLabels_On,    12),
         new AxisLabels(ResourcesCore.Axis_DigLabels_Off,   13),
         new AxisLabels(ResourcesCore.Axis_DigLabels_On,    14),
         new AxisLabels(ResourcesCore.Axis_DigLabels_Off,   15),
         new AxisLabels(ResourcesCore.Axis_DigLabels_On,    16),

         new AxisLabels(string.Empty,                                    17)
      };

      /// <summary>
      /// Error labels in groups of four from 1 to 16. ChartDataFactory.NormalError supplies the
      /// temperature error enum's integer value as the position to look up.
      /// </summary>
      public static AxisLabels[] ErrorAxis { get; } = new[]
      {
         new AxisLabels(string.Empty,                                    0),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Ok,         1),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Incorrect,  2),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Small,      3),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Big,        4),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Ok,         5),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Incorrect,  6),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Small,      7),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Big,        8),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Ok,         9),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Incorrect,  10),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Small,      11),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Big,        12),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Ok,         13),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Incorrect,  14),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Small,      15),
         new AxisLabels(ResourcesCore.Axis_ErrorLabels_Big,        16),

         new AxisLabels(string.Empty,                                    17)
      };
   }
}
