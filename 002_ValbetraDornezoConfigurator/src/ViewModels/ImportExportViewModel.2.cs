/*
 * Declares an internal view model with an empty constructor and no members.
 */
using System.Windows;

using Valbetra.Dornezo.Configurator.Models;
using Microsoft.Practices.Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	internal class ImportExportViewModel
	{
		public ImportExportViewModel()
		{
		}
	}
}
