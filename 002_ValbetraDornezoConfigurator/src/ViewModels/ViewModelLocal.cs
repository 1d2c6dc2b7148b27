using System;
using GalaSoft.MvvmLight;
using System.ComponentModel;
namespace Valbetra.Dornezo.Configurator.ViewModels
{
#pragma warning disable CA1825 // Избегайте нулевого массива выделения памяти.
#pragma warning disable CA1030 // Используйте события, там, где это необходимо

  /// <summary>
  /// RaisePropertyChanged forwards to ViewModelBase; RaisePropertyChanging raises this class's own
  /// PropertyChanging, which ViewModelBase lacks. They carry Localizable(false), so property-name
  /// strings passed through them are not marked as text to translate.
  /// </summary>
  [Localizable(true)]
  public class ViewModelLocal : ViewModelBase, INotifyPropertyChanging
  {
    public event PropertyChangingEventHandler PropertyChanging;

    [Localizable(true)]
    public override String ToString()
    {
      return base.ToString();
    }

    [Localizable(false)]
    public override void RaisePropertyChanged(String propertyName)
    {
      base.RaisePropertyChanged(propertyName);
    }

    [Localizable(false)]
    protected void RaisePropertyChanging(String propertyName)
    {
      PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
    }
  }

#pragma warning restore CA1030 // Используйте события, там, где это необходимо
#pragma warning restore CA1825 // Избегайте нулевого массива выделения памяти.
} 
