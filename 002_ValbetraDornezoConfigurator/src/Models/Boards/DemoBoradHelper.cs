/*
 * Holds the demo device's parameter values and paces simulated log downloads. DemoStorage keeps
 * one entry per parameter in the RTDB configuration, each starting at raw 0. An entry may carry a
 * getter or setter hook that lets a parameter react to reads or writes, sometimes by changing
 * other entries. DemoLogLoader is a small state machine: LoadLog arms it, and each later ReadPart
 * call advances one step until it signals completion.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.Models.Boards {
	/// <summary>Storage for testing purposes</summary>
	internal sealed class DemoStorage {
		#region Fileds
		/// <summary>
		/// Keyed by parameter name; GetValue and SetValue use the indexer, so a name absent from
		/// the configuration throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<ParameterNames, StorageEntry> storage;
		private readonly RtdbConstStorage rtdbConfig;
		#endregion

		#region Ctor
		/// <summary>Storage for testing purposes</summary>
		/// <param name="rtdbConfig">RTDB configuration</param>
		public DemoStorage(RtdbConstStorage rtdbConfig) {
			if (rtdbConfig == null)
				throw new ArgumentNullException("rtdbConfig");
			this.rtdbConfig = rtdbConfig;

			storage = new Dictionary<ParameterNames, StorageEntry>();
			// A parameter listed twice makes Dictionary.Add throw, so each parameter must appear
			// only once in the configuration.
			foreach (var config in this.rtdbConfig.GetStorage()) {
			    ValueGetter getter = null;
			    // Each read of MasterCounter stores and returns the previous raw value plus one,
			    // e.g. 5 becomes 6 on one Get and 7 on the next.
			    if (config.Parameter == ParameterNames.MasterCounter)
			        getter = (currentData, storage1, config1) => new RawData(currentData.RawValue + 1);

			    ValueSetter setter = null;
                // Writing CmdMasterCounter also loads the written value into MasterCounter. The
                // lookup happens when the setter runs, so entry order in the configuration does
                // not matter.
                if (config.Parameter == ParameterNames.CmdMasterCounter)
                    setter = (currentData, newPrd, storage1, config1) => {
                        storage1.storage[ParameterNames.MasterCounter].Set(new ParameterRawData(ParameterNames.MasterCounter, newPrd.Data));
                        return newPrd.Data;
                    };
			    // Writing the business-logic state mirrors it into CmdBoardBusinessLogicState and
			    // sets MenuHandleManualState to one bit: Manual 4, Demand 2, WeekProgram 8, Away
			    // 16, Fireplace 64. Any other state leaves the menu state unchanged.
			    if (config.Parameter == ParameterNames.BoardBusinessLogicState) {
			        setter = (currentData, newPrd, storage1, config1) => {
			            storage1.storage[ParameterNames.CmdBoardBusinessLogicState].Set(
			                new ParameterRawData(ParameterNames.CmdBoardBusinessLogicState, newPrd.Data));
			            switch ((BoardBusinessLogicStates) (int) newPrd.Data.RawValue) {
			                case BoardBusinessLogicStates.Manual:
			                    storage1.storage[ParameterNames.MenuHandleManualState].Set(
			                        new ParameterRawData(ParameterNames.MenuHandleManualState, new RawData(1 << 2)));
			                    break;
			                case BoardBusinessLogicStates.Demand:
			                    storage1.storage[ParameterNames.MenuHandleManualState].Set(
			                        new ParameterRawData(ParameterNames.MenuHandleManualState, new RawData(1 << 1)));
			                    break;
			                case BoardBusinessLogicStates.WeekProgram:
			                    storage1.storage[ParameterNames.MenuHandleManualState].Set(
			                        new ParameterRawData(ParameterNames.MenuHandleManualState, new RawData(1 << 3)));
			                    break;
			                case BoardBusinessLogicStates.Away:
			                    storage1.storage[ParameterNames.MenuHandleManualState].Set(
			                        new ParameterRawData(ParameterNames.MenuHandleManualState, new RawData(1 << 4)));
			                    break;
			                case BoardBusinessLogicStates.Fireplace:
			                    storage1.storage[ParameterNames.MenuHandleManualState].Set(
			                        new ParameterRawData(ParameterNames.MenuHandleManualState, new RawData(1 << 6)));
			                    break;
			            }
			            return newPrd.Data;
			        };
			    }
				storage.Add(config.Parameter, new StorageEntry(RtdbDataConverter.ToRaw(0), this , config, getter, setter));
            }
		}
		#endregion

		#region Methods
		public RawData GetValue(ParameterNames pn) {
			return storage[pn].Get();
		}

		public void SetValue(ParameterRawData prd) {
			storage[prd.Name].Set(prd);
		}
		#endregion

		#region Inner Helpers
		private delegate RawData ValueGetter(RawData currentData, DemoStorage storage, IRtdbConfigEntry config);
		private delegate RawData ValueSetter(RawData currentData, ParameterRawData newPrd, DemoStorage storage, IRtdbConfigEntry config);

		/// <summary>
		/// Wraps one value with its hooks; Get and Set both store whatever the hook returns, so a
		/// getter's change persists to the next read.
		/// </summary>
		private sealed class StorageEntry {
			private RawData data;
			private readonly DemoStorage Storage;
			private readonly ValueGetter Getter;
			private readonly ValueSetter Setter;
			private readonly IRtdbConfigEntry Config;

			public StorageEntry(RawData initRaw, DemoStorage storage, IRtdbConfigEntry config, ValueGetter getter, ValueSetter setter) {
				if (storage == null)
					throw new ArgumentNullException("storage");
				if (config == null)
					throw new ArgumentNullException("config");

				this.data = initRaw;
				this.Storage = storage;
				// Null hooks fall back to defaults: the getter returns the stored value unchanged,
				// and the setter replaces it with the new data.
				this.Getter = getter ?? DefaultGetter;
				this.Setter = setter ?? DefaultSetter;
				this.Config = config;
			}

			public RawData Get() {
				data = Getter(data, Storage, Config);
				return data;
			}

			public void Set(ParameterRawData prd) {
				data = Setter(data, prd, Storage, Config);
			}

			private static RawData DefaultGetter(RawData currentData, DemoStorage storage, IRtdbConfigEntry config) {
				return currentData;
			}

			private static RawData DefaultSetter(RawData currentData, ParameterRawData newPrd, DemoStorage storage, IRtdbConfigEntry config) {
				return newPrd.Data;
			}
		} 
		#endregion
	}

	/// <summary>Логирующий симулятор</summary>
	internal class DemoLogLoader {
		#region Fields

		/// <summary>
		/// Progress is reported for parts 0 through 5, which takes six ReadPart calls, and the
		/// seventh call reports completion.
		/// </summary>
		private const int MaxParts = 5;

		private bool isBusy;
		private LogKind lk;
		private int currentPart;
		private readonly DeviceLogsManager.ProgressMaster pm;
		#endregion

		#region Ctor

		public DemoLogLoader(DeviceLogsManager.ProgressMaster prgMst) {
			if (prgMst == null)
				throw new ArgumentNullException("prgMst");
			this.pm = prgMst;
		}
		#endregion

		#region Method

		public DeviceLogsManager.LogReadRequestResult LoadLog(LogKind logKind) {
			// A request made while a load runs is rejected without touching the current kind or
			// progress.
			if (isBusy)
				return DeviceLogsManager.LogReadRequestResult.Rejected;
			lk = logKind;
			currentPart = 0;
			isBusy = true;
			pm.SetMax(MaxParts);
			return DeviceLogsManager.LogReadRequestResult.Accepted;
		}

		public bool ReadPart() {
			if (isBusy) {
				// Trace: after LoadLog, calls one to six report 0 to 5; call seven sees 6 > 5,
				// clears the busy flag and returns true, so a new LoadLog is then accepted. When
				// idle, the method returns false.
				if (currentPart > MaxParts) {
					isBusy = false;
					return true;
				}
				pm.RaiseProgressChanged(currentPart);
				currentPart++;
			}
			return false;
		}

		/// <summary>
		/// Kind of the last accepted request, still set after the load completes.
		/// </summary>
		public LogKind LogKind {
			get { return lk; }
		} 
		#endregion
	}
}
