/*
 * Applies role-based access to registered objects, called citizens here. Each citizen is
 * registered, the current role is set, and Raid then walks the registered citizens, releasing
 * those whose id has a rule for that role and arresting the rest. The rule table is a fixed
 * allow-list built in the constructor, so any id and role pair it does not list is denied. SetRole
 * only stores the role, so a role change takes effect on the next Raid. SetBusy sets the busy flag
 * on registered citizens without consulting the rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valbetra.Dornezo.Configurator.Policy {
    public class Policeman : IPoliceman {
        /// <summary>
        /// Only the rule table, the role and an empty citizen list are built here; Raid has nothing
        /// to act on until citizens are registered.
        /// </summary>
        public Policeman() {

            // Allow-list of id and role pairs, with one entry for each role that may use an id, so
            // granting access means adding a line and revoking it means deleting one. For example,
            // TabDataBase and SettingDefrost list only Admin, TabCalibration lists Admin and
            // Installer, and TabMain lists all three roles. A duplicated pair would do no harm,
            // because Raid only asks whether any rule matches.
            rules = new[] {
                new Rule(CitizenId.TabMain, Roles.Admin),
                new Rule(CitizenId.TabMain, Roles.Installer),
                new Rule(CitizenId.TabMain, Roles.User),

                new Rule(CitizenId.TabAbout, Roles.Admin),
                new Rule(CitizenId.TabAbout, Roles.Installer),
                new Rule(CitizenId.TabAbout, Roles.User),

                new Rule(CitizenId.TabAlarm, Roles.Admin),
                new Rule(CitizenId.TabAlarm, Roles.Installer),
                new Rule(CitizenId.TabAlarm, Roles.User),

                new Rule(CitizenId.TabPlot, Roles.Admin),
                new Rule(CitizenId.TabPlot, Roles.Installer),
                new Rule(CitizenId.TabPlot, Roles.User),

                new Rule(CitizenId.TabCalibration, Roles.Admin),
                new Rule(CitizenId.TabCalibration, Roles.Installer),

                new Rule(CitizenId.TabSoftware, Roles.Admin),
                new Rule(CitizenId.TabSoftware, Roles.Installer),
                new Rule(CitizenId.TabSoftware, Roles.User),

                new Rule(CitizenId.TabDataBase, Roles.Admin),

                new Rule(CitizenId.TabSettings, Roles.Admin),
                new Rule(CitizenId.TabSettings, Roles.Installer),
                new Rule(CitizenId.TabSettings, Roles.User),
                new Rule(CitizenId.SettingWeekProg11, Roles.Admin),
                new Rule(CitizenId.SettingWeekProg11, Roles.Installer),
                new Rule(CitizenId.SettingWeekProg11, Roles.User),
                new Rule(CitizenId.SettingFilter, Roles.Admin),
                new Rule(CitizenId.SettingFilter, Roles.Installer),
                new Rule(CitizenId.SettingFilter, Roles.User),
                new Rule(CitizenId.SettingDateTime, Roles.Admin),
                new Rule(CitizenId.SettingDateTime, Roles.Installer),
                new Rule(CitizenId.SettingDateTime, Roles.User),
                new Rule(CitizenId.SettingAfterheat, Roles.Admin),
                new Rule(CitizenId.SettingAfterheat, Roles.Installer),
                new Rule(CitizenId.SettingAfterheat, Roles.User),
                new Rule(CitizenId.SettingTcpIp, Roles.Admin),
                new Rule(CitizenId.SettingTcpIp, Roles.Installer),
                new Rule(CitizenId.SettingTcpIp, Roles.User),
                new Rule(CitizenId.SettingUnitType, Roles.Admin),
                new Rule(CitizenId.SettingUnitType, Roles.Installer),
                new Rule(CitizenId.SettingUnitSettings, Roles.Admin),
                new Rule(CitizenId.SettingUnitSettings, Roles.Installer),
                new Rule(CitizenId.SettingBypass, Roles.Admin),
                new Rule(CitizenId.SettingBypass, Roles.Installer),
                new Rule(CitizenId.SettingBypass, Roles.User),
                new Rule(CitizenId.SettingHouse, Roles.Admin),
                new Rule(CitizenId.SettingHouse, Roles.Installer),
                new Rule(CitizenId.SettingAutoSetpointDemand, Roles.Admin),
                new Rule(CitizenId.SettingAutoSetpointDemand, Roles.Installer),
                new Rule(CitizenId.SettingAutoSetpointDemand, Roles.User),
                new Rule(CitizenId.SettingExternalOverride, Roles.Admin),
                new Rule(CitizenId.SettingExternalOverride, Roles.Installer),
                new Rule(CitizenId.SettingFanSteps, Roles.Admin),
                new Rule(CitizenId.SettingFanSteps, Roles.Installer),
                new Rule(CitizenId.SettingDefrost, Roles.Admin),
                new Rule(CitizenId.SettingNightMode, Roles.Admin),
                new Rule(CitizenId.SettingNightMode, Roles.Installer),
                new Rule(CitizenId.SettingNightMode, Roles.User),
                new Rule(CitizenId.SettingFireDumper, Roles.Admin),
                new Rule(CitizenId.SettingFireDumper, Roles.Installer),
                new Rule(CitizenId.SettingImportExport, Roles.Admin),
                new Rule(CitizenId.SettingImportExport, Roles.Installer),
                new Rule(CitizenId.SettingPlot, Roles.Admin),
                new Rule(CitizenId.SettingPlot, Roles.Installer),
                new Rule(CitizenId.SettingPlot, Roles.User),
                new Rule(CitizenId.SettingComfortTemperature, Roles.Admin),

                new Rule(CitizenId.TabDemand, Roles.Admin),
                new Rule(CitizenId.TabDemand, Roles.Installer),
                new Rule(CitizenId.TabTests, Roles.Admin),
                new Rule(CitizenId.TabTests, Roles.Installer),
                new Rule(CitizenId.TestBypass, Roles.Admin),
                new Rule(CitizenId.TestBypass, Roles.Installer),
                new Rule(CitizenId.TestBypass, Roles.User),
                new Rule(CitizenId.TestPreheat, Roles.Admin),
                new Rule(CitizenId.TestPreheat, Roles.Installer),
                new Rule(CitizenId.TestFireDumper, Roles.Admin),
                new Rule(CitizenId.TestFireDumper, Roles.Installer),
                new Rule(CitizenId.TrandRamIdxT5, Roles.Admin),
                new Rule(CitizenId.TrandRamIdxT5, Roles.Installer),
                new Rule(CitizenId.TrandRamIdxT5, Roles.User),
                new Rule(CitizenId.TrandRamIdxT1, Roles.Admin),
                new Rule(CitizenId.TrandRamIdxT1, Roles.Installer),
                new Rule(CitizenId.TrandRamIdxT1, Roles.User),
                new Rule(CitizenId.TrandRamIdxT2, Roles.Admin),
                new Rule(CitizenId.TrandRamIdxT2, Roles.Installer),
                new Rule(CitizenId.TrandRamIdxT2, Roles.User),
                new Rule(CitizenId.TrandRamIdxT3, Roles.Admin),
                new Rule(CitizenId.TrandRamIdxT3, Roles.Installer),
                new Rule(CitizenId.TrandRamIdxT3, Roles.User),
                new Rule(CitizenId.TrandRamIdxT4, Roles.Admin),
                new Rule(CitizenId.TrandRamIdxT4, Roles.Installer),
                new Rule(CitizenId.TrandRamIdxT4, Roles.User),
                new Rule(CitizenId.TrandHALTI1, Roles.Admin),
                new Rule(CitizenId.TrandHALTI1, Roles.Installer),
                new Rule(CitizenId.TrandHALTI2, Roles.Admin),
                new Rule(CitizenId.TrandHALTI2, Roles.Installer),
                new Rule(CitizenId.TrandHALTI3, Roles.Admin),
                new Rule(CitizenId.TrandHALTI3, Roles.Installer),
                new Rule(CitizenId.TrandHALTI4, Roles.Admin),
                new Rule(CitizenId.TrandHALTI4, Roles.Installer),
                new Rule(CitizenId.TrandHALPressIN1, Roles.Admin),
                new Rule(CitizenId.TrandHALPressIN1, Roles.Installer),
                new Rule(CitizenId.TrandHALPressIN2, Roles.Admin),
                new Rule(CitizenId.TrandHALPressIN2, Roles.Installer),
                new Rule(CitizenId.TrandHALTaho1, Roles.Admin),
                new Rule(CitizenId.TrandHALTaho1, Roles.Installer),
                new Rule(CitizenId.TrandHALTaho2, Roles.Admin),
                new Rule(CitizenId.TrandHALTaho2, Roles.Installer),
                new Rule(CitizenId.TrandPreheaterDutyCycle, Roles.Admin),
                new Rule(CitizenId.TrandPreheaterDutyCycle, Roles.Installer),
                new Rule(CitizenId.TrandHALFAN_Pow, Roles.Admin),
                new Rule(CitizenId.TrandHALFAN_Pow, Roles.Installer),
                new Rule(CitizenId.TrandHALByp_F, Roles.Admin),
                new Rule(CitizenId.TrandHALByp_F, Roles.Installer),
                new Rule(CitizenId.TrandHALByp_R, Roles.Admin),
                new Rule(CitizenId.TrandHALByp_R, Roles.Installer),
                new Rule(CitizenId.TrandHALByp_State, Roles.Admin),
                new Rule(CitizenId.TrandHALByp_State, Roles.Installer),
                new Rule(CitizenId.TrandHALNTC_Enable, Roles.Admin),
                new Rule(CitizenId.TrandHALNTC_Enable, Roles.Installer),
                new Rule(CitizenId.TrandHALDI1, Roles.Admin),
                new Rule(CitizenId.TrandHALDI1, Roles.Installer),
                new Rule(CitizenId.TrandHALDI2, Roles.Admin),
                new Rule(CitizenId.TrandHALDI2, Roles.Installer),
                new Rule(CitizenId.TrandHALLeft, Roles.Admin),
                new Rule(CitizenId.TrandHALLeft, Roles.Installer),
                new Rule(CitizenId.TrandHALRight, Roles.Admin),
                new Rule(CitizenId.TrandHALRight, Roles.Installer),
                new Rule(CitizenId.TrandRamIdxRh3Corrected, Roles.Admin),
                new Rule(CitizenId.TrandRamIdxRh3Corrected, Roles.Installer),
                new Rule(CitizenId.TrandRamIdxRh3Corrected, Roles.User),
                new Rule(CitizenId.TrandRomIdxRhSetPoint, Roles.Admin),
                new Rule(CitizenId.TrandRomIdxRhSetPoint, Roles.Installer),
                new Rule(CitizenId.TrandVOC, Roles.Admin),
                new Rule(CitizenId.TrandVOC, Roles.Installer),
                new Rule(CitizenId.TrandVOC, Roles.User),
                new Rule(CitizenId.TrandHACCO2Val, Roles.Admin),
                new Rule(CitizenId.TrandHACCO2Val, Roles.Installer),
                new Rule(CitizenId.TrandHACCO2Val, Roles.User),

                new Rule(CitizenId.AlarmEraseFunction, Roles.Admin),
                new Rule(CitizenId.AlarmEraseFunction, Roles.Installer),

                new Rule(CitizenId.EditSerialNumberFunction, Roles.Admin),
                new Rule(CitizenId.EditSerialNumberFunction, Roles.Installer),

                new Rule(CitizenId.ResetDateTimeExpFunction, Roles.Admin),

                new Rule(CitizenId.SoftwareUpdateFunction, Roles.Admin),
                new Rule(CitizenId.SoftwareUpdateFunction, Roles.Installer),

                new Rule(CitizenId.EnaChangeMode, Roles.Admin),
                new Rule(CitizenId.EnaChangeMode, Roles.Installer),
                new Rule(CitizenId.EnaChangeMode, Roles.User)
            };
            // No rule in the table names None, so until SetRole supplies another role, every Raid
            // arrests every registered citizen.
            role = Roles.None;
            // Citizens are appended by Register in call order, and nothing in this class removes
            // them.
            tabs = new List<ICitizen>();
        }

        /// <summary>
        /// Checks every registered citizen against the current role. Call it after SetRole and
        /// after registering new citizens, because neither of those applies access by itself.
        /// Example: with role Installer, a citizen with id TabDataBase finds only an Admin rule and
        /// is arrested, while TabCalibration finds an Installer rule and is released.
        /// </summary>
        public void Raid() {
            // Each citizen gets exactly one call, Release or Arrest, per raid, so a citizen
            // released earlier is arrested again if the role no longer qualifies; the rules are
            // scanned linearly for each citizen.
            foreach (var citizen in tabs)
                if (rules.Any(rule => citizen.Id == rule.Id && role == rule.Role)) {
                    // A match on both id and role is enough, and it does not matter which of
                    // several matching rules was found.
                    citizen.Release();
                } else {
                    // Also reached for ids with no entry in the table at all, so such an id is
                    // denied to every role.
                    citizen.Arrest();
                }
        }

        /// <summary>
        /// Sets IsBusy on every registered citizen except those whose Id appears in filter, so the
        /// filter lists exclusions, not targets. Calling SetBusy(true) with no ids passes an empty
        /// array and updates all citizens; null only arrives when a caller passes it explicitly,
        /// and it also means no exclusions. Raid does not read the busy flag.
        /// </summary>
        public void SetBusy(bool value, params CitizenId[] filter) {
            try {
                foreach (var ct in tabs)
                    if (filter == null || !filter.Contains(ct.Id))
                        ct.IsBusy = value;
            } catch (Exception e) {
                // Logs to standard output, then rethrows. The bare throw keeps the original stack
                // trace, and citizens updated before the failure keep the new value.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Appends without a duplicate check, so a citizen registered twice is released or arrested
        /// twice per Raid and set twice by SetBusy. Registering does not apply access; the citizen
        /// keeps its current state until the next Raid.
        /// </summary>
        public void Register(ICitizen citizen) {
            tabs.Add(citizen);
        }

        /// <summary>
        /// Only stores the role; call Raid afterwards so the change reaches registered citizens.
        /// </summary>
        public void SetRole(Roles newRole) {
            role = newRole;
        }

        /// <summary>
        /// Holds every registered citizen, whatever its id names; despite the field name, it is not
        /// limited to tabs.
        /// </summary>
        private readonly List<ICitizen> tabs;
        /// <summary>
        /// Set once in the constructor; readonly prevents replacing the array, and nothing in this
        /// class writes to its elements.
        /// </summary>
        private readonly Rule[] rules;
        /// <summary>
        /// The role that Raid compares against; only SetRole and the constructor assign it.
        /// </summary>
        private Roles role;
    }

    /// <summary>
    /// Immutable pairing of a citizen id with one role allowed to use it. Raid matches rules by
    /// comparing both properties, not by Rule equality, which this class does not override.
    /// </summary>
    public sealed class Rule {
        public Rule(CitizenId id, Roles role) {
            Id = id;
            Role = role;
        }

        public CitizenId Id { get; }
        public Roles Role { get; }
    }
}
