/*
 * Drives a launcher screen that checks for updates before going on. Init tests the connection,
 * asks a DataManager for updates and sets the message, button labels and flags the view binds to.
 * The validate command either installs updates or, after an offline check, runs Init again. The
 * cancel command, a finished install or a check that finds nothing hand control on through
 * OnUpdateEnded, which the owner supplies. Each property setter raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Norbezo.Utils;
using Microsoft.Practices.Prism.Commands;
using Veldedor.Core.Properties;
using Veldedor.Data;
using Veldedor.Data.Model;

namespace Veldedor.Core.ViewModel
{
    public class ScreenLauncherViewModel : INotifyPropertyChanged
    {
        #region Attributes

        private string _informationState;
        private DataManager _dataManager;
        private bool _isLoading;
        private bool _hasUpdates;
        private string _version;
        private string _validateLabel;
        private string _skipLabel;
        private bool _isConnected;
        #endregion

        #region Properties

        /// <summary>
        /// Never assigned in this class; Init, OnCancel and InstallUpdate call Execute on it, so
        /// the owner must set it before any of them reaches that call.
        /// </summary>
        public ICommand OnUpdateEnded { get; set; }

        public ICommand ValidateUpdateCommand { get; set; }

        public ICommand CancelUpdateCommand { get; set; }

        public ICommand CloseCommand { get; set; }


        public string ValidateLabel { get { return _validateLabel; } set { _validateLabel = value; OnPropertyChanged("ValidateLabel"); } }
        public string SkipLabel { get { return _skipLabel; } set { _skipLabel = value; OnPropertyChanged("SkipLabel"); } }


        public bool HasUpdates
        {
            get { return _hasUpdates; }
            set
            {
                _hasUpdates = value;
                OnPropertyChanged("HasUpdates");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public string InformationState
        {
            get { return _informationState; }
            set
            {
                _informationState = value;
                OnPropertyChanged("InformationState");
            }

        }

        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged("Version");
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter passes its name explicitly, so the CallerMemberName default is not relied
        /// on; the handler is copied to a local before the null check and the call.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public ScreenLauncherViewModel(string version)
        {
            IsLoading = false;
            HasUpdates = false;

            ValidateUpdateCommand = new DelegateCommand(OnValidateTouch);
            CancelUpdateCommand = new DelegateCommand(OnCancel);

            Version = version;
        }

        /// <summary>
        /// Being async void, callers cannot await it: control returns to them at the first await
        /// that is not yet complete, and the view model's properties are all they can observe.
        /// </summary>
        public async void Init()
        {
            IsLoading = true;
            InformationState = Resources.CheckUpdate;

            // A new DataManager is built on each call, keyed by the AuthenticationKey app setting,
            // so a retry from OnValidateTouch starts from a fresh manager.
            _dataManager = new DataManager(ConfigurationManager.AppSettings["AuthenticationKey"]);
            Task updates = null;

            if (Common.CheckInternetConnection(10))
            {
                _isConnected = true;
                updates = _dataManager.CheckUpdate();
                // The continuation runs whether CheckUpdate succeeded or threw, and awaiting it
                // does not rethrow CheckUpdate's exception; that fault is read later through
                // updates.IsFaulted.
                await updates.ContinueWith(task1 =>
                {
                    IsLoading = false;

                    // Any answer other than Available, including no updates at all, shows the
                    // server-error text with a Continue label.
                    if (_dataManager.GetUpdateAvailability() == EUpdateAvailability.Available)
                    {
                        HasUpdates = true;
                        InformationState = Resources.AvalaibleUpdates;
                        SkipLabel = Resources.SkipLabelLauncher;
                        ValidateLabel = Resources.ValidateLabelLauncher;
                    }
                    else
                    {
                        InformationState = Resources.ServerError;
                        SkipLabel = Resources.ContinueLabelLauncher;
                        ValidateLabel = Resources.ValidateLabelLauncher;
                        // HasUpdates ends true in every outcome of the check, errors included, so
                        // it marks that a choice is on screen rather than that an update exists.
                        HasUpdates = true;
                    }
                });
            }
            else
            {
                _isConnected = false;
                IsLoading = false;
                InformationState = Resources.NetworkError;
                SkipLabel = Resources.ContinueLabelLauncher;
                // With _isConnected false, the Retry button makes OnValidateTouch run Init again,
                // which tests the connection anew.
                ValidateLabel = Resources.RetryLabelLauncher;
                HasUpdates = true;
            }

            // Reached only after the connected branch; runs OnUpdateEnded once the check finds
            // nothing to install. A check that threw has no answer: its server-error choice stays.
            if (updates != null && !updates.IsFaulted && !_dataManager.HasUpdates())
            {
                OnUpdateEnded.Execute(null);
            }
        }

        /// <summary>
        /// Bound to CancelUpdateCommand: skips any install and hands control on at once.
        /// </summary>
        private void OnCancel()
        {
            IsLoading = false;
            OnUpdateEnded.Execute(null);
        }

        /// <summary>
        /// Builds a fresh DataManager and repeats CheckUpdate before InstallUpdates, so nothing
        /// from the manager Init used is carried over.
        /// </summary>
        public async void InstallUpdate()
        {
            IsLoading = true;

            this._dataManager = new DataManager(ConfigurationManager.AppSettings["AuthenticationKey"]);
            try
            {
                await this._dataManager.CheckUpdate();
                await this._dataManager.InstallUpdates();
            }
            catch (Exception)
            {
                // A check or install that fails (e.g. the network drops) shows the server error
                // again: Install retries, Continue skips.
                IsLoading = false;
                InformationState = Resources.ServerError;
                SkipLabel = Resources.ContinueLabelLauncher;
                // ValidateLabel and _isConnected are left as they were, so the Validate button
                // keeps calling InstallUpdate.
                return;
            }

            IsLoading = false;
            OnUpdateEnded.Execute(null);
        }

        /// <summary>
        /// _isConnected comes from the most recent Init: after a connected check this installs,
        /// after an offline one it reruns the whole check.
        /// </summary>
        private void OnValidateTouch()
        {
            if (_isConnected)
            {
                InformationState = Resources.DownloadingUpdates;
                InstallUpdate();
            }
            else
            {
                this.Init();
            }
        }

    }
}
