/*
 * Chart axis label: a display string paired with its numeric axis position, with ToString
 * returning the string.
 */
using System;
using Valbetra.Dornezo.Core.Containers;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public class AxisLabels : Pair<Object, Double>
   {
      public AxisLabels(String f, Double s)
      {
         First = f;
         Second = s;
      }

      public override String ToString()
      {
         return (String)First;
      }
   }
}
