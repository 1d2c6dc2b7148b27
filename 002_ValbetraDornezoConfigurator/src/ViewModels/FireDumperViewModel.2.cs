/*
 * Edits the FPC settings and shows the latest logged FPC test results. The settings are a packed
 * 32-bit word holding an enable bit and a state bit per circuit, the weekly-or-monthly choice, and
 * the day and time of the test. Handlers attached in SetDepending unpack incoming values into the
 * Ena and State flags and into DayOfTest and TimeOfTest. GetRtdbData packs FPCValue, DateOfTest
 * and the week flag back for writing. The test moment is kept as a date in January 2004, and
 * UpdateLogData fills the result list from a test storage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using GalaSoft.MvvmLight.Command;

using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	public class FireDumperViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
	{
		#region Interface:ISystemSettings

		/// <summary>
		/// Reference to global interface 'ISystemSettings'. 
		/// </summary>
		private readonly ISystemSettings systemSettings;

		#endregion

		/// <summary>
		/// Order matters: fpcResultsTests is created before OnLoad, which clears it. No handler can
		/// be attached to LoadRequestCommand yet at this point, so this OnLoad call only empties
		/// the list and notifies.
		/// </summary>
		public FireDumperViewModel()
			: base(CitizenId.SettingFireDumper, ResetSettingsAvailable.Allowed)
		{
			// The command is enabled only while CanLoad finds no load in progress; the export
			// started and finished handlers below flip that state.
			loadCmd = new RelayCommand(OnLoad, CanLoad);
			isReading = false;

			// Each InformedObject pairs an application event type with a handler, and all three
			// are exposed through InformedObjects.
			var loadStarted = new InformedObject(ApplicationEventTypes.ExportOperationStarted);
			loadStarted.Informed += LoadStartedInformed;
			var loadFinished = new InformedObject(ApplicationEventTypes.ExportOperationFinished);
			loadFinished.Informed += LoadFinishedInformed;
			var loadProgressChanged = new InformedObject(ApplicationEventTypes.ExportOperationProgressChanged);
			loadProgressChanged.Informed += LoadProgressChangedInformed;
			infObjs = new[]
			{
				loadStarted,
				loadFinished,
				loadProgressChanged
			};

			systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
			fpcResultsTests = new List<FPCResultTest>();
			// Load parameters
			OnLoad();
		}

		public event LoadRequestCommandEventHandler LoadRequestCommand;

		/// <summary>
		/// Month and week stay mutually exclusive. Each setter writes the other backing field
		/// directly rather than the other property, which avoids recursion, and then raises both
		/// notifications.
		/// </summary>
		public bool IsFPCMonthTest
		{
			get => isFPCMonthTest;
			set
			{
				if (isFPCMonthTest != value)
				{
					isFPCMonthTest = value;
					isFPCWeekTest = !isFPCMonthTest; // automaticaly
					RaisePropertyChanged("IsFPCMonthTest");
					RaisePropertyChanged("IsFPCWeekTest");
				}
			}
		}

		public bool IsFPCWeekTest
		{
			get => isFPCWeekTest;
			set
			{
				if (isFPCWeekTest != value)
				{
					isFPCWeekTest = value;
					isFPCMonthTest = !isFPCWeekTest; // automaticaly
					RaisePropertyChanged("IsFPCWeekTest");
					RaisePropertyChanged("IsFPCMonthTest");
				}
			}
		}

		/// <summary>
		/// Subscribes to changes of the data manager values
		/// </summary>
		/// <param name="dataManager"></param>
		public void SetDepending(DataManager dataManager)
		{
			// The FPCMonthTest value is assigned to IsFPCWeekTest, whose setter sets
			// IsFPCMonthTest to its negation.
			dataManager.FPC.Changed += () =>
			{
				SetStatusFPC(dataManager.FPC.Value);
			};
			dataManager.FPCMonthTime.Changed += () =>
			{
				SetTimeOfTest(dataManager.FPCMonthTime.Value);
			};
			dataManager.FPCMonthTest.Changed += () =>
			{
				IsFPCWeekTest = dataManager.FPCMonthTest.Value;
			};
		}

		/// <summary>
		/// Each circuit owns one byte: its lowest bit enables it, and a state is true only when
		/// that bit is set and the next bit is clear. For example, 0x00000201 gives circuit 1
		/// enabled with state true, and circuit 2 not enabled with state false. FPCValue is stored
		/// first, so the Ena setters called next find their bit already matching and leave the word
		/// unchanged.
		/// </summary>
		private void SetStatusFPC(uint value)
		{
			FPCValue = value;
			StateFPC1 = (((value & 2u) != 2u) && ((value & 1u) == 1u)); 
			StateFPC2 = (((value & 512u) != 512u) && ((value & 256u) == 256u)); 
			StateFPC3 = (((value & 131072u) != 131072u) && ((value & 65536u) == 65536u)); 
			StateFPC4 = (((value & 33554432u) != 33554432u) && ((value & 16777216u) == 16777216u)); 
			// 1,2,3,4 - bits to enable this dump
			EnaFPC1 = ((value & 1u) == 1u); // 1 
			EnaFPC2 = ((value & 256u) == 256u); // 256 
			EnaFPC3 = ((value & 65536u) == 65536u); // 65536 
			EnaFPC4 = ((value & 16777216u) == 16777216u); // 16777216 

			RaisePropertyChanged("strFPCValue");
		}

		/// <summary>
		/// Example: a timestamp falling on a Monday at 08:15 gives DayOfTest 1 and ends with
		/// DateOfTest 5 January 2004 08:15, since 1 + (1 + 3) % 7 = 5. A Sunday gives 4 January.
		/// </summary>
		private void SetTimeOfTest(uint value)
		{
			// When TimeOfTest changes, its setter moves DateOfTest into January 2004, keeping the
			// day of month, so DayOfTest is read from the received date instead.
			var received = DateTimeConverter.UnixTimeStampToDateTime(value);
			DateOfTest = received;
			TimeOfTest = received.TimeOfDay;
			DayOfTest = (int)(received.DayOfWeek);
			// The setters skip unchanged values, so the date is also set here, in the first week of
			// January 2004 that they use (1 January 2004 is a Thursday).
			DateOfTest = new DateTime(2004, 1, 1 + ((int)received.DayOfWeek + 3) % 7) + received.TimeOfDay;
		}

		/// <summary>
		/// Gets objects of depending.
		/// </summary>
		public IEnumerable<ParameterNames> GetDependending()
		{
			return new[]
			{
				ParameterNames.SetupStatusFireDumperInResult,
				ParameterNames.SetupLogAndBypassReject,
				ParameterNames.SetupFireDumperTestEnableWeek
			};
		}

		/// <summary>
		/// Gets data with RTDB format. Ready to write.
		/// </summary>
		public IEnumerable<ParameterRawData> GetRtdbData()
		{
			// The word is written unchanged, DateOfTest is converted back with
			// ConvertToUnixTimestamp, and the week flag is written as 1 or 0.
			return new[]
			{
				new ParameterRawData(ParameterNames.SetupStatusFireDumperInResult, RtdbDataConverter.ToRaw(FPCValue)),
				new ParameterRawData(ParameterNames.SetupLogAndBypassReject, RtdbDataConverter.ToRaw(DateTimeConverter.ConvertToUnixTimestamp(DateOfTest))),
				new ParameterRawData(ParameterNames.SetupFireDumperTestEnableWeek, RtdbDataConverter.ToRaw(IsFPCWeekTest ? 1 : 0)),
			};
		}

		/// <summary>
		/// Actions on reset.
		/// </summary>
		public override void OnReset()
		{
			if (systemSettings.CustomerSettings.TypeReset == TypeReset.Factory)
			{
			}
		}
		
		/// <summary>
		/// Day of week
		/// </summary>
		public int DayOfTest
		{
			// Accepts DayOfWeek values 0 to 6, plus 7 for Sunday, and maps each to the January
			// 2004 day with that weekday, from Thursday the 1st to Wednesday the 7th. Any other
			// number leaves day at 0, which the DateTime constructor rejects with
			// ArgumentOutOfRangeException.
			get => dayOfTest;
			set
			{
				if (dayOfTest != value)
				{
					dayOfTest = value;
					int day = 0;
					switch (dayOfTest)
					{
						case (int)DayOfWeek.Thursday:	day = 1; break;
						case (int)DayOfWeek.Friday:		day = 2; break;
						case (int)DayOfWeek.Saturday:	day = 3; break;
						case (int)DayOfWeek.Sunday:
						case 7:							day = 4; break;
						case (int)DayOfWeek.Monday:		day = 5; break;
						case (int)DayOfWeek.Tuesday:	day = 6; break;
						case (int)DayOfWeek.Wednesday:	day = 7; break;
					}
					var d = TimeOfTest;
					DateOfTest = new DateTime(2004, 1, day, d.Hours, d.Minutes, d.Seconds);
					RaisePropertyChanged("DayOfTest");
				}
			}
		}

		public TimeSpan TimeOfTest
		{
			get => timeOfTest;
			set
			{
				if (timeOfTest != value)
				{
					timeOfTest = value;
					// Keeps the current day of month of DateOfTest and replaces only its time;
					// milliseconds are dropped, and DateOfTest raises no notification of its own.
					DateOfTest = new DateTime(2004, 1, DateOfTest.Day, timeOfTest.Hours, timeOfTest.Minutes, timeOfTest.Seconds);
					RaisePropertyChanged("TimeOfTest");
				}
			}
		}

		public DateTime DateOfTest { get; set; }

		public bool StateFPC1
		{ 
			// Unlike the Ena setters, changing a State flag leaves FPCValue as it is.
			get => stateFPC1;
			set
			{
				if (stateFPC1 != value)
				{
					stateFPC1 = value;
					RaisePropertyChanged("StateFPC1");
				}
			}
		}

		public bool StateFPC2
		{
			get => stateFPC2;
			set
			{
				if (stateFPC2 != value)
				{
					stateFPC2 = value;
					RaisePropertyChanged("StateFPC2");
				}
			}
		}

		public bool StateFPC3
		{
			get => stateFPC3;
			set
			{
				if (stateFPC3 != value)
				{
					stateFPC3 = value;
					RaisePropertyChanged("StateFPC3");
				}
			}
		}

		public bool StateFPC4
		{
			get => stateFPC4;
			set
			{
				if (stateFPC4 != value)
				{
					stateFPC4 = value;
					RaisePropertyChanged("StateFPC4");
				}
			}
		}

		public bool EnaFPC1
		{
			// Keeps bit 1 of FPCValue in step with the flag, so a UI edit reaches GetRtdbData;
			// circuits 2 to 4 do the same with bits 256, 65536 and 16777216.
			get => enaFPC1;
			set
			{
				if (enaFPC1 != value)
				{
					enaFPC1 = value;
					if (enaFPC1)
						FPCValue |= 1u;
					else
						FPCValue &= ~1u;
					RaisePropertyChanged("EnaFPC1");
				}
			}
		}

		public bool EnaFPC2
		{
			get => enaFPC2;
			set
			{
				if (enaFPC2 != value)
				{
					enaFPC2 = value;
					if (enaFPC2)
						FPCValue |= 256u;
					else
						FPCValue &= ~256u;
					RaisePropertyChanged("EnaFPC2");
				}
			}
		}
		public bool EnaFPC3
		{
			get => enaFPC3;
			set
			{
				if (enaFPC3 != value)
				{
					enaFPC3 = value;
					if (enaFPC3)
						FPCValue |= 65536u;
					else
						FPCValue &= ~65536u;
					RaisePropertyChanged("EnaFPC3");
				}
			}
		}
		public bool EnaFPC4
		{
			get => enaFPC4;
			set
			{
				if (enaFPC4 != value)
				{
					enaFPC4 = value;
					if (enaFPC4)
						FPCValue |= 16777216u;
					else
						FPCValue &= ~16777216u;
					RaisePropertyChanged("EnaFPC4");
				}
			}
		}

		/// <summary>
		/// Strings with hexadecimal view of settings of fire protection circuit
		/// </summary>
		public string strFPCValue
		{
			// Gives eight uppercase hex digits after 0x, for example 0x01010101 for the default
			// word, where all four enable bits match the enaFPC fields starting true.
			get => string.Format("0x{0:X8}", FPCValue);
		}

		protected bool IsReading
		{
			get { return isReading; }
		}

		public ICommand LoadCommand
		{
			get { return loadCmd; }
		}

		public IEnumerable<IInformedObject> InformedObjects
		{
			get { return infObjs; }
		}

		/// <summary>
		/// List of last tests, sorted by date, is read from storage (see UpdateLogData)
		/// </summary>
		public List<FPCResultTest> FPCResultsTests
		{
			get { return fpcResultsTests; }
		}

		/// <summary>
		/// Update list of last results of function 'fire dump test'
		/// </summary>
		/// <param name="storage"></param>
		public void UpdateLogData(IFPCTestStorage storage)
		{
			// Null entries are skipped, and a null storage leaves the list untouched. Entries are
			// sorted newest first and numbered from 1, and the loop stops after the twentieth
			// entry, when num reaches 21. The same list instance is cleared and refilled, with a
			// notification after each step.
			int num = 1;
			List<FPCResultTest> resultTests = new List<FPCResultTest>();
			if (storage != null)
			{
				foreach (FPCTestLogEntry fpcEntity in storage.Entries)
				{
					if (fpcEntity != null)
						resultTests.Add(new FPCResultTest
									{
										TimeOfTest = fpcEntity.TimeStamp,
										StateFPC1 = fpcEntity.FPC1,
										StateFPC2 = fpcEntity.FPC2,
										StateFPC3 = fpcEntity.FPC3,
										StateFPC4 = fpcEntity.FPC4,
									});
				}
				// Comparing b with a gives descending time order, so the most recent test is
				// numbered 1.
				resultTests.Sort((a, b) => { return b.TimeOfTest.CompareTo(a.TimeOfTest); });
				fpcResultsTests.Clear();
				RaisePropertyChanged("FPCResultsTests");
				foreach (FPCResultTest fpcEntity in resultTests)
				{
					fpcEntity.Num = num++;
					fpcResultsTests.Add(fpcEntity);
					if (num == 21) break;
				}
				RaisePropertyChanged("FPCResultsTests");
			}
		}

		public UInt32 FPCValue = 0x01010101;

		private void LoadProgressChangedInformed(object sender, InformedEventArgs args)
		{
		}

		private void LoadFinishedInformed(object sender, InformedEventArgs args)
		{
			isReading = false;
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// The flag is set before InvalidateRequerySuggested, so the requery of CanLoad disables
		/// LoadCommand while an export runs; the finished handler re-enables it.
		/// </summary>
		private void LoadStartedInformed(object sender, InformedEventArgs args)
		{
			isReading = true;
			CommandManager.InvalidateRequerySuggested();
		}

		protected virtual Boolean CanLoad()
		{
			return !IsReading;
		}

		/// <summary>
		/// Clears the displayed results and raises LoadRequestCommand for subscribers; this method
		/// does not refill the list.
		/// </summary>
		protected virtual void OnLoad()
		{
			fpcResultsTests.Clear();
			RaisePropertyChanged("FPCResultsTests");
			// Raise load request event
			LoadRequestCommandEventHandler handler = LoadRequestCommand;
			if (handler != null)
			{
				LoadRequestCommandEventArgs args = new LoadRequestCommandEventArgs();
				handler(args);
			}
		}

		#region Fields

		private readonly RelayCommand loadCmd;

		private Boolean isReading;

		protected Boolean IsMonitoring;

		private readonly IEnumerable<IInformedObject> infObjs;

		private Boolean isFPCMonthTest = true;
		private Boolean isFPCWeekTest = false;

		#endregion Fields

		private int dayOfTest;
		private TimeSpan timeOfTest;

		//	FPC INDICATORS 
		private bool stateFPC1;
		private bool enaFPC1 = true;

		private bool stateFPC2;
		private bool enaFPC2 = true;

		private bool stateFPC3;
		private bool enaFPC3 = true;

		private bool stateFPC4;
		private bool enaFPC4 = true;


		private List<FPCResultTest> fpcResultsTests;
	}

	/// <summary>
	/// One row of the result list: a number, a timestamp and four state codes, each paired with an
	/// image path that follows its code.
	/// </summary>
	public class FPCResultTest : ViewModelLocal
	{
		private int stateFPC1;
		private int stateFPC2;
		private int stateFPC3;
		private int stateFPC4;

		public FPCResultTest()
		{
			StateFPC1 = 0;
			StateFPC2 = 0;
			StateFPC3 = 0;
			StateFPC4 = 0;
			NameOfTest = "";
		}

		public int Num { set; get; }
		public string NameOfTest { set; get; }

		public DateTime TimeOfTest { set; get; }

		// 0 - grey
		// 1 - green
		// 2 - red
		// 3 - yellow
		public int StateFPC1
		{
			get => stateFPC1;
			set
			{
				// Also notifies ImgStateFPC1 so the bound image follows the code; it notifies even
				// when the value is unchanged.
				stateFPC1 = value;
				RaisePropertyChanged("StateFPC1");
				RaisePropertyChanged("ImgStateFPC1");
			}
		}

		public int StateFPC2
		{
			get => stateFPC2;
			set
			{
				stateFPC2 = value;
				RaisePropertyChanged("StateFPC2");
				RaisePropertyChanged("ImgStateFPC2");
			}
		}

		public int StateFPC3
		{
			get => stateFPC3;
			set
			{
				stateFPC3 = value;
				RaisePropertyChanged("StateFPC3");
				RaisePropertyChanged("ImgStateFPC3");
			}
		}

		public int StateFPC4
		{
			get => stateFPC4;
			set
			{
				stateFPC4 = value;
				RaisePropertyChanged("StateFPC4");
				RaisePropertyChanged("ImgStateFPC4");
			}
		}

		public string ImgStateFPC1
		{
			get
			{
				// Codes 1 to 3 select a coloured image; 0 and any other number fall back to grey.
				switch (StateFPC1)
				{
					case 1: return "/EvdaNo;component/Resource/green.png";
					case 2: return "/EvdaNo;component/Resource/Red.png";
					case 3: return "/EvdaNo;component/Resource/yellow.png";
					default: return "/EvdaNo;component/Resource/grey.png";
				}
			}
		}
		public string ImgStateFPC2
		{
			get
			{
				switch (StateFPC2)
				{
					case 1: return "/EvdaNo;component/Resource/green.png";
					case 2: return "/EvdaNo;component/Resource/Red.png";
					case 3: return "/EvdaNo;component/Resource/yellow.png";
					default: return "/EvdaNo;component/Resource/grey.png";
				}
			}
		}
		public string ImgStateFPC3
		{
			get
			{
				switch (StateFPC3)
				{
					case 1: return "/EvdaNo;component/Resource/green.png";
					case 2: return "/EvdaNo;component/Resource/Red.png";
					case 3: return "/EvdaNo;component/Resource/yellow.png";
					default: return "/EvdaNo;component/Resource/grey.png";
				}
			}
		}
		public string ImgStateFPC4
		{
			get
			{
				switch (StateFPC4)
				{
					case 1: return "/EvdaNo;component/Resource/green.png";
					case 2: return "/EvdaNo;component/Resource/Red.png";
					case 3: return "/EvdaNo;component/Resource/yellow.png";
					default: return "/EvdaNo;component/Resource/grey.png";
				}
			}
		}
	}
}
