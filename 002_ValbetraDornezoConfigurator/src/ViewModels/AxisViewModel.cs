/*
 * View model for one chart axis, holding an optional label table and a visibility flag that starts
 * hidden and notifies bindings whenever it is set.
 */
using System;
using Valbetra.Dornezo.Core.Containers;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public class AxisViewModel : ViewModelLocal
   {
      private Boolean isVisible;

      public AxisViewModel() : this(null) {}

      public AxisViewModel(AxisLabels[] labels)
      {
         isVisible = false;
         Labels = labels;
      }

      public AxisLabels[] Labels { get; private set; }

      public Boolean IsVisible
      {
         get { return isVisible; }
         set
         {
            isVisible = value;
            RaisePropertyChanged(() => IsVisible);
         }
      }
   }
}
