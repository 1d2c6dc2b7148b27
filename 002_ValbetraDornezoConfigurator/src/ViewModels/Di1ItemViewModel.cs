namespace Valbetra.Dornezo.Configurator.ViewModels
{
	/// <summary>
	/// Представляет элемент DI1.
	/// </summary>
	public class Di1ItemViewModel : EnumItemViewModel<DigitalInput1Kind>
    {
        /// <summary>
		/// Свойство предназначено для запрета выбора режима камина на кухне.
		/// </summary>
		public bool FirePlaceIsPresent { get; set; }
    }
}
