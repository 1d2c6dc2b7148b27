/*
 * Applies one of three predefined demand-mode programs to the board. Program selects which
 * embedded XML database file is used. SaveCommand loads that file, imports it with XmlRtdbHandler,
 * passes the result through OnlyWritable with the constant storage, and hands the parameters out
 * through WriteParameters. IsVisible is a bindable flag that the save path does not read.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	public class DemandModeViewModel : CitizenViewModel, IDemandModeViewModel
	{
		private DemandModePrograms program;
		private readonly System.Windows.Input.ICommand saveCmd;
		private bool isVisible;


		public DemandModeViewModel() : base(CitizenId.TabDemand)
		{
			this.saveCmd = new RelayCommand(this.OnSaveCommand);
		}

		private void OnSaveCommand()
		{
			Uri resourceUri;
			// A program other than A1, A2 or A3 throws before any resource is loaded, so nothing
			// is written.
			switch (this.program)
			{
				case DemandModePrograms.A1:
					resourceUri = new Uri("pack://application:,,,/EvdaNo;component/Resource/rtdb/RtdbDemandModeA1.xml", UriKind.Absolute);
					break;
				case DemandModePrograms.A2:
					resourceUri = new Uri("pack://application:,,,/EvdaNo;component/Resource/rtdb/RtdbDemandModeA2.xml", UriKind.Absolute);
					break;
				case DemandModePrograms.A3:
					resourceUri = new Uri("pack://application:,,,/EvdaNo;component/Resource/rtdb/RtdbDemandModeA3.xml", UriKind.Absolute);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

            // Reads the XML from a pack resource in the application. None of this is wrapped in a
            // try, so load or import failures propagate out of the command. On such a failure the
            // reader is not closed.
            StreamReader sr = new StreamReader(Application.GetResourceStream(resourceUri).Stream);
            XDocument xDoc = XDocument.Load(sr);
            sr.Close();
            XmlRtdbHandler handler = new XmlRtdbHandler();
			RtbdXmlImportResult res = handler.Import(xDoc);
			
			// The constant storage is resolved on each save rather than held in a field.
			RtdbConstStorage rtdbConfig = InstanceManager.Container.Resolve<RtdbConstStorage>();
			
			ParameterRawData[] outputRdvs = handler.OnlyWritable(res, rtdbConfig);
			OnWriteParameters(outputRdvs);
		}

		public event Action<ParameterRawData[]> WriteParameters;

		public bool IsVisible
		{
			get { return this.isVisible; }
			set
			{
				this.isVisible = value;
				this.RaisePropertyChanged("IsVisible");
			}
		}

		private void OnWriteParameters(ParameterRawData[] prms)
		{
			// Without subscribers the loaded parameters are dropped silently.
			var e = this.WriteParameters;
			if (e != null) e(prms);
		}

		public DemandModePrograms Program
		{
			get { return this.program; }
			set
			{
				this.program = value;
				// Only stores the choice; nothing is loaded until SaveCommand runs.
				this.RaisePropertyChanged("Program");
			}
		}

		public System.Windows.Input.ICommand SaveCommand
		{
			get { return this.saveCmd; }
		}
	}
}
