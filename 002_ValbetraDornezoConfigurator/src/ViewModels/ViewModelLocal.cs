using System;
using GalaSoft.MvvmLight;
using System.ComponentModel;
namespace Valbetra.Dornezo.Configurator.ViewModels
{
#pragma warning disable CA1825 // Избегайте нулевого массива выделения памяти.
#pragma warning disable CA1030 // Используйте события, там, где это необходимо

  /// <summary>
  /// The overrides only forward to ViewModelBase. They carry Localizable(false), so property-name
  /// strings passed through them are not marked as text to translate.
  /// </summary>
  [Localizable(true)]
  public class ViewModelLocal : ViewModelBase
  {
    [Localizable(true)]
    public override String ToString()
    {
      return base.ToString();
    }

    [Localizable(false)]
    protected override void RaisePropertyChanged(String propertyName)
    {
      base.RaisePropertyChanged(propertyName);
    }

    [Localizable(false)]
    protected override void RaisePropertyChanging(String propertyName)
    {
      base.RaisePropertyChanging(propertyName);
    }
  }

#pragma warning restore CA1030 // Используйте события, там, где это необходимо
#pragma warning restore CA1825 // Избегайте нулевого массива выделения памяти.
} 
