/*
 * Simulates a board connection for demo mode. Values from an embedded XML resource fill a
 * DemoStorage, and a one-second timer then acts as the device. Calls that would reach hardware
 * only record requests: the subscription, one-time reads, writes and log loads. Each tick drains
 * these requests in a fixed order and pushes the results through the same events a real
 * communicator raises. Week programs come from an in-memory demo collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Configurator.Utils;
using Unity;
using System.Windows.Forms;

namespace Valbetra.Dornezo.Configurator.Models.Boards {
	public class DemoBoradCommunicator : IBoardCommunicator {
		#region Fields

		/// <summary>
		/// Defaults to every bit set except the two lowest (bits 0 and 1).
		/// </summary>
		public uint HistoryMask { get; set; } = 0xFFFFFFFC;

		/// <summary>
		/// Windows Forms timer, so Tick runs through the message loop of the thread that created
		/// this object; each tick is one simulation step in TimerTick.
		/// </summary>
		private readonly Timer timer; 
		/// <summary>
		/// Current subscription, replaced as a whole by ParamsRead and read in full on every tick
		/// while non-null.
		/// </summary>
		private SubscribParameters sp;
		/// <summary>
		/// Names queued by ParamsOnceRead, answered and cleared on the next tick.
		/// </summary>
		private readonly List<ParameterNames> oneSp;

		/// <summary>
		/// Writes queued by ParamsWrite, applied and cleared on the next tick.
		/// </summary>
		private readonly List<ParameterRawData> wd;

		private readonly DemoLogLoader dll;
		
		private readonly RtdbConstStorage rtdbConst;
		private readonly DemoStorage storage;

		private readonly DayProgramCollection weekProgram; 
		#endregion

		public DemoBoradCommunicator() {
			timer = new Timer { Enabled = true, Interval = 1000 };
			timer.Tick += TimerTick;

			var pm = new DeviceLogsManager.ProgressMaster();
			pm.ProgressChanged += RaiseLoadProgress;
			dll = new DemoLogLoader(pm);

			wd = new List<ParameterRawData>(); 
			oneSp = new List<ParameterNames>();

			// The RTDB configuration is resolved from the Unity container, so it must be
			// registered before this constructor runs; DemoStorage builds one entry per configured
			// parameter from it.
			rtdbConst = InstanceManager.Container.Resolve<RtdbConstStorage>();
			storage = new DemoStorage(rtdbConst);

			weekProgram = DayProgramCollection.CreateDemo();
		}


		#region Startup and shutdown (nothing interesting)
		/// <summary>
		/// Started for simulator.
		/// </summary>
		/// <remarks>
		/// In this method I'm load data from a demo XML-source.
		/// I'm hold the source in application resources. After
		/// I'm getting from them all demo values and storing in to the
		/// internal storage.
		/// After that I'm starting emulating process. Actual - timer runs.
		/// </remarks>
		[Localizable(false)]
		public void DoWork() {
			var res = System.Windows.Application.GetResourceStream(new System.Uri("pack://application:,,,/EvdaNo;component/Resource/rtdb/RtdbDemo.xml", UriKind.Absolute));
			if (res == null)
				throw new Core.Exceptions.DornezoException("RtdbDemo.xml application resource not found.");
			var sr = new System.IO.StreamReader(res.Stream);
			var doc = System.Xml.Linq.XDocument.Load(sr);
			sr.Close();

			var xmlHandler = new XmlRtdbHandler();
			var data = xmlHandler.Import(doc);
			// Each imported value goes through SetValue, so storage setters with side effects,
			// such as the business-logic state updating the menu state, also run for the demo
			// data.
			foreach (var rdp in data.Data)
				storage.SetValue(rdp);
			timer.Start();
		}

		/// <summary>
		/// End this communicator.
		/// </summary>
		public void EndWork() {
			timer.Stop();
		}
		#endregion

		#region IBoardCommunicator implementation
		public event Action<DayProgramCollection> WeekProgramReaded;
		public event Action<ParameterRawData[]> ParamsDataReaded;


		public event LoadProgressEventHandelr LoadProgress;
		public void ParamsRead(SubscribParameters prmSet) {
			sp = prmSet;
		}

		public void StartMonitoring() { }
		public void StopMonitoring() { }
        public bool IsMonitoring => false;

        public void ParamsOnceRead(IEnumerable<ParameterNames> prms) {
			oneSp.AddRange(prms);
		}

		public void ParamsWrite(IEnumerable<ParameterRawData> writeData) {
			wd.AddRange(writeData);
		}

		public LogReadRequestResult LoadLog(LogKind logKind) {
			return dll.LoadLog(logKind);
		}
        public event Action<HistoryLogEntry> SealReaded;

		private void RaiseLoadProgress(int progress) {
			// Copying the delegate to a local keeps the null check and the call on the same
			// handler list.
			var p = LoadProgress;
			if (p != null) p(progress);
		}

		public event AlarmLogReadedEventHandler AlarmLogReaded;
		public event HistoryLogReadedEventHandler HistoryLogReaded;
		public event FPCTestLogReadedEventHandler FPCTestLogReaded;
		public event CalibrationLogReadedEventHandler CalibrationLogReaded;

		/// <summary>
		/// Загрузка недельной программы
		/// </summary>
		/// <param name="num">Номер недельной программы</param>
		/// <remarks>Метод использует демо-настройки недельной программы.</remarks>
		public void LoadWeekProgram(WeekProgramNumbers num) {
			// The program number is not consulted; subscribers always receive the single demo
			// collection.
			var p = WeekProgramReaded;
			if (p != null)
				p(weekProgram);
		}

		/// <summary>
		/// Запить недельной программы.
		/// </summary>
		/// <param name="prog">Недельная программа.</param>
		/// <remarks>В данном случае производится запись в демо-недельную программу.</remarks>
		public void WriteWeekProgram(DayProgramCollection prog) {
			// Entries are copied into the demo collection by key, and the updated collection is
			// then raised again as if freshly read.
			foreach (var item in prog)
				weekProgram[item.Key] = item.Value;
			LoadWeekProgram(WeekProgramNumbers.P11);
		}
		#endregion

		#region Events
		/// <summary>
		/// Writes run before reads, so a value written and read in the same tick comes back with
		/// its new value.
		/// </summary>
		private void TimerTick(object sender, EventArgs e) {
			WriteData();
			ReadParameters();
			ReadOnceParameters();
			ReadPartLogIfNeed();
		}

		private void WriteData() {
			if (wd != null && wd.Count > 0) {
				// Copying and clearing before applying means items queued by event handlers wait
				// for the next tick; the applied values are echoed to ParamsDataReaded as if read
				// back.
				var arr = wd.ToArray();
				wd.Clear();
				foreach (ParameterRawData pr in arr)
					storage.SetValue(pr);
				if (ParamsDataReaded != null)
					ParamsDataReaded(arr);
			}
		}

		private void ReadPartLogIfNeed() {
			// ReadPart returns true once per accepted load, after its progress steps. Only then is
			// the event for the current log kind raised with a mock storage; kinds without a case
			// raise nothing.
			if (dll.ReadPart()) {
				switch (dll.LogKind) {
					case LogKind.Alarm:
						if (AlarmLogReaded != null)
							AlarmLogReaded(this,
								new DeviceLogsManager.AlarmLogReadedEventArgs(new DeviceLogsManager.AlarmStorageMock()));
						break;
					case LogKind.History:
						if (HistoryLogReaded != null)
							HistoryLogReaded(this,
								new DeviceLogsManager.HistoryLogReadedEventArgs(new DeviceLogsManager.HistoryStorageMock()));
						break;
					case LogKind.Calibration:
						if (CalibrationLogReaded != null)
							CalibrationLogReaded(this,
								new DeviceLogsManager.CalibrationLogReadedEventArgs(new DeviceLogsManager.CalibrationStorageMock()));
						break;
					case LogKind.FPCTest:
						if (FPCTestLogReaded != null)
							FPCTestLogReaded(this,
								new DeviceLogsManager.FPCTestLogReadedEventArgs(new DeviceLogsManager.FPCTestStorageMock()));
						break;
				}
			}
		}

		/// <summary>
		/// OneTime readed parameters - emulating process.
		/// </summary>
		private void ReadOnceParameters() {
			if (oneSp.Count > 0) {
				var arr = oneSp.ToArray();
				oneSp.Clear();
				var prda = new ParameterRawData[arr.Length];
				for (var i = 0; i < prda.Length; i++) {
					try {
						// A name whose lookup throws, for instance one absent from the storage,
						// leaves its slot null, and the array is still sent.
						var raw = storage.GetValue(arr[i]);
						prda[i] = new ParameterRawData(arr[i], new RawData(raw.RawValue));
					} catch (Exception) { }
				}
				if (ParamsDataReaded != null)
					ParamsDataReaded(prda);
			}
		}

		/// <summary>
		/// Subscription readed parameters - simulation process.
		/// </summary>
		/// <remarks>
		/// Taking a snapshot of all the readed parameters and serving a new message.
		/// </remarks>
		private void ReadParameters() {
			if (sp != null) {
				var prda = new ParameterRawData[sp.Length];
				for (var i = 0; i < sp.Length; i++) {
					// Reading MasterCounter through the storage increments it, so a subscribed
					// counter advances by one per tick, e.g. 5, 6, 7.
					var raw = storage.GetValue(sp[i]);
					prda[i] = new ParameterRawData(sp[i], new RawData(raw.RawValue));
				} if (ParamsDataReaded != null)
					ParamsDataReaded(prda);
			}

		}
		#endregion
	}
}
