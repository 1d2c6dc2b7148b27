/*
 * Keeps an in-memory value for each parameter in the RTDB constant storage, so parameters can be
 * read and written without a device. Each parameter gets a StorageEntry that holds its raw value
 * along with a getter and a setter delegate. Most entries use defaults that return or replace the
 * value. A few get custom delegates: reads of the raw outdoor temperature count upward, and writes
 * to some parameters also update other entries through the shared dictionary. GetValue and
 * SetValue look up the entry and delegate to it.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Configurator.Models;

namespace Valbetra.Dornezo.Configurator.Utils
{
    internal sealed class DemoStorage
    {
        /// <summary>
        /// The custom setters reach other entries through this dictionary, so the parameters they
        /// write must be present in it.
        /// </summary>
        private readonly Dictionary<Rtdb.ParameterNames, StorageEntry> storage;
        private readonly Rtdb.RtdbConstStorage rtdbConfig;

        public DemoStorage(Rtdb.RtdbConstStorage rtdbConfig)
        {
            if (rtdbConfig == null)
            {
                throw new ArgumentNullException("rtdbConfig");
            }

            this.rtdbConfig = rtdbConfig;

            this.storage = new Dictionary<ParameterNames, StorageEntry>();

            // The lambdas built here look up other entries only when invoked, so the order in
            // which GetStorage yields parameters does not matter. A parameter listed twice makes
            // Add throw ArgumentException.
            foreach (var entry in this.rtdbConfig.GetStorage())
            {
                // Getters
                ValueGetter vg = null;
                if (entry.Parameter == ParameterNames.OutdoorTemperatureRaw)
                {
                    // StorageEntry.Get stores the getter result back, so each read returns one
                    // more than the last: starting from raw 0, reads give 1, 2, 3.
                    vg = (RawData currentData, DemoStorage storage, IRtdbConfigEntry config) =>
                    {
                        return new RawData(currentData.RawValue + 1u);
                    };
                }

                ValueSetter vs = null;
                if (entry.Parameter == ParameterNames.OutdoorTemperature)
                {
                    // Also sets OutdoorTemperatureRaw to the written value, so the next read of
                    // the raw parameter returns that value plus one.
                    vs = (RawData currentData, ParameterRawData newPrd, DemoStorage storage, IRtdbConfigEntry config) =>
                    {
                        // записываем в RAW значение
                        storage.storage[ParameterNames.OutdoorTemperatureRaw].Set(
                            new ParameterRawData(ParameterNames.OutdoorTemperatureRaw, newPrd.Data));

                        return newPrd.Data;
                    };
                }

                if (entry.Parameter == ParameterNames.RequiredBusinessLogicState)
                {
                    // Forwards the requested state unchanged to CurrentTimedBusinessLogicState,
                    // then stores a separate raw code on TimedCorrectedBusinessLogicState, for
                    // example 2 for Demand. States not listed in the switch leave that entry at
                    // its previous value.
                    vs = (RawData currentData, ParameterRawData newPrd, DemoStorage storage, IRtdbConfigEntry config) =>
                    {
                        // print this value to current business logic parameter
                        storage.storage[ParameterNames.CurrentTimedBusinessLogicState].Set(
                            new ParameterRawData(ParameterNames.CurrentTimedBusinessLogicState, newPrd.Data));

                        // make business logic state (from stm32) equal to state path (from server)
                        switch ((BoardBusinessLogicStates)newPrd.Data.RawValue)
                        {
                            case BoardBusinessLogicStates.Manual:
                                storage.storage[ParameterNames.TimedCorrectedBusinessLogicState].Set(
                                    new ParameterRawData(
                                        ParameterNames.TimedCorrectedBusinessLogicState, new RawData(4u)));
                                break;
                            case BoardBusinessLogicStates.Demand:
                                storage.storage[ParameterNames.TimedCorrectedBusinessLogicState].Set(
                                    new ParameterRawData(
                                        ParameterNames.TimedCorrectedBusinessLogicState, new RawData(2u)));
                                break;
                            case BoardBusinessLogicStates.WeekProgram:
                                storage.storage[ParameterNames.TimedCorrectedBusinessLogicState].Set(
                                    new ParameterRawData(
                                        ParameterNames.TimedCorrectedBusinessLogicState, new RawData(8u)));
                                break;
                            case BoardBusinessLogicStates.Away:
                                storage.storage[ParameterNames.TimedCorrectedBusinessLogicState].Set(
                                    new ParameterRawData(
                                        ParameterNames.TimedCorrectedBusinessLogicState, new RawData(16u)));
                                break;
                            case BoardBusinessLogicStates.Fireplace:
                                storage.storage[ParameterNames.TimedCorrectedBusinessLogicState].Set(
                                    new ParameterRawData(
                                        ParameterNames.TimedCorrectedBusinessLogicState, new RawData(64u)));
                                break;

                        }

                        // The RequiredBusinessLogicState entry itself keeps the requested value.
                        return newPrd.Data;
                    };
                }

                // Every entry starts at RtdbDataConverter.ToRaw(0). A null getter or setter is
                // replaced with a default inside StorageEntry.
                this.storage.Add(entry.Parameter, new StorageEntry(RtdbDataConverter.ToRaw(0), this, entry, vg, vs));
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a parameter missing from the constant storage. With a
        /// custom getter, a read also changes the stored value.
        /// </summary>
        public RawData GetValue(ParameterNames pn)
        {
            return storage[pn].Get();
        }

        /// <summary>
        /// The entry is chosen by prd.Name, and its setter may update other entries as well.
        /// </summary>
        public void SetValue(ParameterRawData prd)
        {
            storage[prd.Name].Set(prd);
        }

        private sealed class StorageEntry
        {
            private readonly DemoStorage Storage;
            private readonly IRtdbConfigEntry Config;
            private readonly ValueGetter Getter;
            private readonly ValueSetter Setter;
            private RawData data;

            public StorageEntry(RawData initRaw,
                DemoStorage storage, IRtdbConfigEntry config,
                ValueGetter getter, ValueSetter setter)

            {
                if (storage == null) { throw new ArgumentNullException("storage"); }
                if (config == null) { throw new ArgumentNullException("config"); }

                this.data = initRaw;
                this.Storage = storage;
                // The defaults make a read return the stored value and a write replace it with the
                // new data.
                this.Getter = getter ?? new ValueGetter(DefaultGetter);
                this.Setter = setter ?? new ValueSetter(DefaultSetter);
                this.Config = config;
            }

            public RawData Get()
            {
                data = Getter(data, this.Storage, this.Config);

                return data;
            }

            public void Set(ParameterRawData prd)
            {
                data = Setter(data, prd, this.Storage, this.Config);
            }

            private static RawData DefaultGetter(RawData currentData, DemoStorage storage, IRtdbConfigEntry config)
            {
                return currentData;
            }

            private static RawData DefaultSetter(RawData currentData, ParameterRawData newPrd, DemoStorage storage, IRtdbConfigEntry config)
            {
                return newPrd.Data;
            }
        }

        /// <summary>
        /// Both delegates receive the owning DemoStorage so custom logic can reach other
        /// parameters. The RawData they return becomes the entry's new stored value.
        /// </summary>
        private delegate RawData ValueGetter(RawData currentData, DemoStorage storage, IRtdbConfigEntry config);
        private delegate RawData ValueSetter(RawData currentData, ParameterRawData newPrd, DemoStorage storage, IRtdbConfigEntry config);
    }
}
