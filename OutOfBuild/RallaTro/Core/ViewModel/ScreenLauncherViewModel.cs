/*
 * Runs a launcher screen that checks for application updates before the app goes on, exposing text
 * and flags that raise PropertyChanged when set. Init probes a fixed URL for connectivity, asks a
 * DataManager built from the AuthenticationKey app setting to check for updates, and sets the
 * message and button labels from the result. The _isConnected flag that Init records decides
 * whether the validate command installs updates or reruns Init. Cancelling, a successful install
 * and an online check that finds nothing all end by executing OnUpdateEnded, which the owner
 * assigns because the constructor does not.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RallaTro.Data;
using System.Configuration;
using RallaTro.Data.Model;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using RallaTro.Core.Properties;
using RallaTro.Data.Helper;

namespace RallaTro.Core.ViewModel
{
    public class ScreenLauncherViewModel : INotifyPropertyChanged
    {
        private string _informationState;
        private DataManager _dataManager;
        private bool _isLoading;
        private bool _hasUpdates;
        private string _version;
        private string _validateLabel;
        private string _skipLabel;
        /// <summary>
        /// Set only by Init; OnValidateTouch reads it to choose between installing and retrying the
        /// connectivity check.
        /// </summary>
        private bool _isConnected;

        #region Properties

        #region Command
        /// <summary>
        /// Not assigned in the constructor, yet Init, OnCancel and InstallUpdate call Execute on
        /// it, so the owner must set it before any of them runs.
        /// </summary>
        public ICommand OnUpdateEnded { get; set; }
        public ICommand ValidateUpdateCommand { get; set; }
        public ICommand CancelUpdateCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        #endregion

        public string ValidateLabel
        {
            get { return _validateLabel; }
            set
            {
                _validateLabel = value;
                OnPropertyChanged("ValidateLabel");
            }
        }

        public string SkipLabel
        {
            get { return _skipLabel; }
            set
            {
                _skipLabel = value;
                OnPropertyChanged("SkipLabel");
            }
        }

        /// <summary>
        /// Init sets this true on every path that leaves a choice to the user, errors included, so
        /// it does not by itself mean updates exist.
        /// </summary>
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

        /// <summary>
        /// Only the validate and cancel commands are wired here; OnUpdateEnded and CloseCommand are
        /// left for the caller.
        /// </summary>
        public ScreenLauncherViewModel(string version)
        {
            IsLoading = false;
            HasUpdates = false;

            ValidateUpdateCommand = new DelegateCommand(OnValidateTouch);
            CancelUpdateCommand = new DelegateCommand(OnCancel);
            Version = version;

        }

        /// <summary>
        /// Offline leaves task null, so the method returns and waits for Retry or Continue. Online,
        /// it also returns when the DataManager reports updates, and only reaches OnUpdateEnded
        /// when it reports none.
        /// </summary>
        public async void Init()
        {
            IsLoading = true;
            InformationState = Resources.CheckUpdate;
            // A new DataManager is created on each call, so a retry after a network error starts
            // from a fresh instance.
            _dataManager = new DataManager(ConfigurationManager.AppSettings["AuthenticationKey"]);
            Task task = null;
            // check if the app has internet connection.
            if (DataBaseHelper.CheckForInternetConnection(@"http://updates.example/api"))
            {
                _isConnected = true;
                task = _dataManager.CheckUpdate();
                // we wait for the app to check updates.
                await task.ContinueWith(task1 =>
                {
                    IsLoading = false;
                    var update = _dataManager.GetUpdateAvailability();
                    if (update == EUpdateAvailability.Avalaible)
                    {
                        HasUpdates = true;
                        InformationState = Resources.AvalaibleUpdates;
                        SkipLabel = Resources.SkipLabelLauncher;
                        ValidateLabel = Resources.ValidateLabelLauncher;
                    }
                    else
                    {
                        // Every availability value other than Avalaible lands here, before the
                        // HasUpdates check below decides whether to finish.
                        InformationState = Resources.ServerError;
                        SkipLabel = Resources.ContinueLabelLauncher;
                        ValidateLabel = Resources.ValidateLabelLauncher;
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
                ValidateLabel = Resources.RetryLabelLauncher;
                HasUpdates = true;
            }

            // internet is available but we don't have updates
            if (task == null || _dataManager.HasUpdates()) 
                return;
            // we don't have updates so we continue
            OnUpdateEnded.Execute(null);
        }

        private void OnCancel()
        {
            IsLoading = false;
            OnUpdateEnded.Execute(null);
        }

        /// <summary>
        /// Builds a fresh DataManager and repeats CheckUpdate before InstallUpdates, so it does not
        /// rely on the instance Init used.
        /// </summary>
        public async void InstallUpdate()
        {
            IsLoading = true;
            _dataManager = new DataManager(ConfigurationManager.AppSettings["AuthenticationKey"]);
            try
            {
                // check if updates are avalaible
                await _dataManager.CheckUpdate();
                await _dataManager.InstallUpdates();
            }
            catch (Exception)
            {
                // A check or install that fails (e.g. the network drops) shows the server error
                // again: Install retries, Continue skips.
                IsLoading = false;
                // ValidateLabel is left as Init set it, and _isConnected stays true, so pressing
                // validate calls InstallUpdate again.
                InformationState = Resources.ServerError;
                SkipLabel = Resources.ContinueLabelLauncher;
                return;
            }
            IsLoading = false;
            OnUpdateEnded.Execute(null);
        }

        /// <summary>
        /// After an offline Init the validate button is labelled Retry, and this branch reruns
        /// Init; once connected, it starts the install.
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
                Init();
            }
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Notifies if a property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This method is called when a property is changed.
        /// </summary>
        /// <param name="propertyName">The name of the property changed</param>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Copying the event to a local means a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
