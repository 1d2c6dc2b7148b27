/*
 * Collects connection, role and board status for display. Three InformedObjects, exposed through
 * InformedObjects, fire on connected, disconnected and demo events, and their handlers set
 * IsConnected, Information and IsDemo. UpdateTransportState sets the same two connection
 * properties from a transport state, so whichever path runs last decides what is shown. After
 * SetDepending, changes in the business-logic state and serial-number handlers are copied into
 * their properties. Setters raise PropertyChanged on every assignment, even when the value is
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Ektos.Communication.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class GeneralInformationViewModel : ViewModelLocal, IGeneralInformationViewModel, IObserver, IRtdbDependent
    {
        /// <summary>
        /// Holds the connected, disconnected and demo watchers in that order. InformedObjects
        /// returns this array itself.
        /// </summary>
        private readonly InformedObject[] informedObjects;

        private Roles roles;
        private string boardName;
        private string boardSerialNumber;
        private BoardBusinessLogicStates boardBusinessLogic;

        private bool isConnected;
        private string information;
        private bool isDemo;

        public GeneralInformationViewModel()
        {
            // Each instance is bound to one event type, and its handler is attached just below.
            InformedObject connectionIo = new InformedObject(ApplicationEventTypes.Connected);
            InformedObject dissconnectionIo = new InformedObject(ApplicationEventTypes.Disconnected);
            InformedObject demoConnectionIo = new InformedObject(ApplicationEventTypes.DemoMode);

            this.informedObjects = new InformedObject[] { connectionIo, dissconnectionIo, demoConnectionIo };

            connectionIo.Informed += OnConnected;
            dissconnectionIo.Informed += OnDisconnected;
            demoConnectionIo.Informed += OnDemo;

            this.isDemo = false;
        }

        private void OnDemo(object sender, InformedEventArgs args)
        {
            // IsDemo is only ever set to true here; nothing resets it, not even a disconnection.
            this.isDemo = true;
            this.RaisePropertyChanged("IsDemo");
        }

        private void OnDisconnected(object sender, InformedEventArgs args)
        {
            this.IsConnected = false;
            this.Information = Resources.BoardCommunication_NotConnected;
        }

        private void OnConnected(object sender, InformedEventArgs args)
        {
            this.IsConnected = true;
            // The connected event clears the text, while UpdateTransportState with Ok sets a
            // connected message instead.
            this.Information = string.Empty;
        }

        public Roles Role
        {
            get { return this.roles; }
            set
            {
                this.roles = value;
                this.RaisePropertyChanged("Role");
                // StringRole is derived from roles, so both notifications are raised to keep the
                // bound text in step.
                this.RaisePropertyChanged("StringRole");
            }
        }

        public string StringRole
        {
            get
            {
                switch (this.roles)
                {
                    case Roles.Admin:
                        return Resources.Authentication_LoginName_Admin;
                    case Roles.Installer:
                        return Resources.Authentication_LoginName_Installer;
                    case Roles.User:
                        return Resources.Authentication_LoginName_User;
                    default:
                        // An unlisted role shows as empty text rather than throwing.
                        return "";
                }
            }
        }

        public string BoardName
        {
            get { return boardName; }
            set
            {
                boardName = value;
                RaisePropertyChanged("BoardName");
            }
        }

        public string BoardSerialNumber
        {
            get { return this.boardSerialNumber; }
            set
            {
                this.boardSerialNumber = value;
                this.RaisePropertyChanged("BoardSerialNumber");
            }
        }

        public BoardBusinessLogicStates BoardBusinessLogic
        {
            get { return this.boardBusinessLogic; }
            private set
            {
                this.boardBusinessLogic = value;
                this.RaisePropertyChanged("BoardBusinessLogic");
            }
        }

        [System.ComponentModel.Localizable(false)]
        private void AttachHandlers(BusinessLogicStateRtdbDataHandler currentBlState, SystemNumberRtdbDataHandler boardSerNum)
        {
            // Each handler copies the source's current value on every Changed. Until the first
            // change, BoardBusinessLogic keeps its default value and BoardSerialNumber stays null.
            currentBlState.Changed += () =>
                {
                    this.BoardBusinessLogic = currentBlState.Value;
                };
            boardSerNum.Changed += () =>
            {
                this.BoardSerialNumber = boardSerNum.FormatedValue;
            };
        }

        public bool IsConnected
        {
            get { return this.isConnected; }
            private set
            {
                this.isConnected = value;
                this.RaisePropertyChanged("IsConnected");
            }
        }

        public string Information
        {
            get { return this.information; }
            private set
            {
                this.information = value;
                this.RaisePropertyChanged("Information");
            }
        }

        public bool IsDemo
        {
            get
            {
                return this.isDemo;
            }
        }

        public void UpdateTransportState(HardwarePeripheryState transportState)
        {
            // An unlisted state throws ArgumentOutOfRangeException and leaves the previous
            // connection values in place.
            switch (transportState)
            {
                case HardwarePeripheryState.Ok:
                    IsConnected = true;
                    Information = Resources.BoardCommunication_Connected;
                    return;
                case HardwarePeripheryState.Closed:
                    IsConnected = false;
                    Information = Resources.BoardCommunication_ConnectionClosed;
                    return;
                case HardwarePeripheryState.ConnectionLost:
                    IsConnected = false;
                    Information = Resources.BoardCommunication_ConnectionToBoardWasLost;
                    return;
                default:
                    throw new ArgumentOutOfRangeException("transportState");
            }
        }

        public IEnumerable<IInformedObject> InformedObjects
        {
            get
            {
                return this.informedObjects;
            }
        }


        public void SetDepending(DataManager dataManager)
        {
            // Must be called before board state or serial number reach this view model.
            AttachHandlers(dataManager.CurrentBLState, dataManager.BoardSerNum);
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            // Returns null rather than an empty sequence, so a caller that enumerates it must
            // check for null first.
            return null;
        }
    }
}
