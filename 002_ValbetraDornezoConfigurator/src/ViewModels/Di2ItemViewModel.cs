namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
	/// Предоставляет элемент DI2.
	/// </summary>
    public class Di2ItemViewModel : EnumItemViewModel<DigitalInput2Kind>
    {
        /// <summary>
		/// Свойство предназначено для запрета выбора режима камина на кухне.
		/// </summary>
		public bool FirePlaceIsPresent { get; set; }
    }
}
