/*
 * Holds the state of the general-information tab: user role, board name and serial number,
 * business-logic state and the link indicator. IsConnected and Information are written from two
 * sides, so whichever runs last decides what is shown. One side is the application events for
 * session start, session stop and incorrect serial number, delivered through the three
 * InformedObjects; the other is UpdateTransportState, called with the transport state. Serial
 * number and business-logic state follow the data handlers that SetDepending hooks up. The
 * property setters raise PropertyChanged, and OnDemo raises the change for IsDemo by hand.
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
    /// <summary>
    /// Модель представления вкладки "Общая информация".
    /// </summary>
    public class GeneralInformationViewModel : ViewModelLocal, IGeneralInformationViewModel, IObserver, IRtdbDependent
    {
        /// <summary>
        /// Returned by InformedObjects; holds the three subscriptions made in the constructor.
        /// </summary>
        private readonly InformedObject[] informedObjects;

        private BoardBusinessLogicStates boardBusinessLogic;

        private bool isConnected;

        private Roles roles;

        private string boardName;

        private string boardSerialNumber;

        private string information;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="GeneralInformationViewModel"/> class.
        /// </summary>
        public GeneralInformationViewModel()
        {
            // Each InformedObject is tied to one ApplicationEventTypes value and passes it to its
            // handler through Informed.
            InformedObject connected = new InformedObject(ApplicationEventTypes.SessionStarted);
            InformedObject disconnected = new InformedObject(ApplicationEventTypes.SessionStopped);
            InformedObject demo = new InformedObject(ApplicationEventTypes.IncorrectSerailNumber);
            informedObjects = new[] { connected, disconnected, demo };
            connected.Informed += OnConnected;
            disconnected.Informed += OnDisconnected;

            demo.Informed += OnDemo;
            // IsDemo starts false; only the incorrect-serial-number event sets it, and nothing
            // here sets it back.
            IsDemo = false;
        }

        /// <summary>
        /// Получает строковое значение роли.
        /// </summary>
        public string StringRole
        {
            get
            {
                // Derived from roles; any role other than Admin, Installer or User yields an empty
                // string.
                switch (roles)
                {
                    case Roles.Admin:
                        return Resources.Authentication_LoginName_Admin;
                    case Roles.Installer:
                        return Resources.Authentication_LoginName_Installer;
                    case Roles.User:
                        return Resources.Authentication_LoginName_User;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Получает или задает роль пользователя.
        /// </summary>
        public Roles Role
        {
            get
            {
                return roles;
            }

            set
            {
                roles = value;
                RaisePropertyChanged("Role");
                // StringRole has no setter or field of its own, so the Role setter also raises its
                // change.
                RaisePropertyChanged("StringRole");
            }
        }

        /// <summary>
        /// Получает или задает название установки.
        /// </summary>
        public string BoardName
        {
            get
            {
                return boardName;
            }

            set
            {
                boardName = value;
                RaisePropertyChanged("BoardName");
            }
        }

        /// <summary>
        /// Получает или задает серийный номер установки.
        /// </summary>
        public string BoardSerialNumber
        {
            get
            {
                return boardSerialNumber;
            }

            set
            {
                boardSerialNumber = value;
                RaisePropertyChanged("BoardSerialNumber");
            }
        }

        /// <summary>
        /// Получает или задает состояние бизнес-логики.
        /// </summary>
        public BoardBusinessLogicStates BoardBusinessLogic
        {
            get
            {
                return boardBusinessLogic;
            }

            // Set only by the business-logic handler attached in AttachHandlers.
            private set
            {
                boardBusinessLogic = value;
                RaisePropertyChanged("BoardBusinessLogic");
            }
        }

        /// <summary>
        /// Gets a value indicating whether есть ли подтвержденное подключение к установке.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return isConnected;
            }

            private set
            {
                isConnected = value;
                RaisePropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Получает или задаёт сообщение рядом с индикатором связи;
        /// </summary>
        public string Information
        {
            get
            {
                return information;
            }

            private set
            {
                information = value;
                RaisePropertyChanged("Information");
            }
        }

        /// <summary>
        /// Получает значение, определяющее, есть ли подключение по умолчанию.
        /// </summary>
        public bool IsDemo { get; private set; }

        /// <summary>
        /// Сопоставляет установку и соответствующую ей информацию в MVVM.
        /// </summary>
        /// <param name="transportState">Состояние коммуникации "установка-ПК".</param>
        public void UpdateTransportState(HardwarePeripheryState transportState)
        {
            // OK marks the link up; Missing and Off both mark it down, each with its own message;
            // any other state throws ArgumentOutOfRangeException.
            switch (transportState)
            {
                case HardwarePeripheryState.OK:
                    IsConnected = true;
                    Information = Resources.BoardCommunication_Connected;
                    break;
                case HardwarePeripheryState.Missing:
                    IsConnected = false;
                    Information = Resources.BoardCommunication_ConnectionClosed;
                    break;
                case HardwarePeripheryState.Off:
                    IsConnected = false;
                    Information = Resources.BoardCommunication_ConnectionToBoardWasLost;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("transportState");
            }
        }

        #region IObserver

        /// <summary>
        /// Получает список информируемых объектов.
        /// </summary>
        public IEnumerable<IInformedObject> InformedObjects
        {
            get { return informedObjects; }
        }

        #endregion

        #region IRtdbDependent

        /// <summary>
        /// Define the data depedence.
        /// </summary>
        /// <param name="dataManager">Объект с доступными данными.</param>
        public void SetDepending(DataManager dataManager)
        {
            // Hooks the business-logic state and serial-number handlers so their values flow into
            // BoardBusinessLogic and BoardSerialNumber.
            AttachHandlers(dataManager.CurrentBLState, dataManager.BoardSerNum);
        }

        /// <summary>
        /// Define the data depedence.
        /// The order of parameters should be same as order of objects in GetDependingVmList.
        /// </summary>
        /// <returns>Массив параметров.</returns>
        public IEnumerable<ParameterNames> GetDependending()
        {
            return null;
        }

        #endregion

        [System.ComponentModel.Localizable(false)]
        private void AttachHandlers(BusinessLogicStateRtdbDataHandler currentBlState, SystemNumberRtdbDataHandler boardSerNum)
        {
            // Each Changed event copies the handler's current value, and the serial number uses
            // its formatted text.
            currentBlState.Changed += delegate { BoardBusinessLogic = currentBlState.Value; };
            boardSerNum.Changed += delegate { BoardSerialNumber = boardSerNum.FormatedValue; };
        }

        #region Обработчики событий

        private void OnConnected(object sender, InformedEventArgs args)
        {
            IsConnected = true;
            // A session start clears the message, while UpdateTransportState with OK shows the
            // connected text instead.
            Information = string.Empty;
        }

        private void OnDemo(object sender, InformedEventArgs args)
        {
            IsDemo = true;
            // IsDemo is an auto-property, so its change must be raised here by hand.
            RaisePropertyChanged("IsDemo");
        }

        private void OnDisconnected(object sender, InformedEventArgs args)
        {
            IsConnected = false;
            // A session stop shows the not-connected text, which differs from the texts
            // UpdateTransportState uses for Missing and Off.
            Information = Resources.BoardCommunication_NotConnected;
        }

        #endregion
    }
}
