/*
 * Wraps one project: from the same ProjectModel it builds a POI marker and a project sheet, then
 * ties them together. Touching the POI opens or closes the sheet. Each opening and sheet close is
 * broadcast as a ProjectSheetEvent through App.EventAggregator, and an opening also raises
 * OpenEvent. Initialize has to run after ProjectData and Id are set, because both new objects take
 * them at creation.
 */
using System;
using System.Windows.Media;
using Veldedor.ViewModel.UiElements;
using Veldedor.Model;
using Veldedor.Model.Event;

namespace Veldedor.ViewModel
{
    public class ProjectViewModel : BaseViewModel
    {
        public event EventHandler OpenEvent;

        /// <summary>
        /// Used as a base for the child ids in Initialize.
        /// </summary>
        public int Id;
        public ProjectModel ProjectData
        {
            get { return _projectData; }
            set
            {
                _projectData = value;
                OnPropertyChanged("ProjectData");
            }
        }

        public PoiViewModel ProjectPoi
        {
            get { return _projectPoi; }
            set
            {
                _projectPoi = value;
                OnPropertyChanged("ProjectPoi");
            }
        }

        public ProjectSheetViewModel ProjectSheet
        {
            get { return _projectSheet; }
            set
            {
                _projectSheet = value;
                OnPropertyChanged("ProjectSheet");
            }
        }

        /// <summary>
        /// These defaults are replaced by Initialize. Until then, ProjectPoi and ProjectSheet are
        /// placeholders with no events wired.
        /// </summary>
        private ProjectModel _projectData = new ProjectModel();
        private PoiViewModel _projectPoi = new PoiViewModel();
        private ProjectSheetViewModel _projectSheet = new ProjectSheetViewModel();

        public void Initialize(SolidColorBrush borderColor)
        {
            // Child ids are derived from the project id. Example: Id 3 gives the POI 31 and the
            // sheet 32.
            ProjectPoi =
                 new PoiViewModel()
                 {
                     DataModel = ProjectData,
                     Id = Id * 10 + 1
                 };

            ProjectSheet =
                new ProjectSheetViewModel()
                {
                    Model = ProjectData,
                    BorderColor = borderColor,
                    Id = Id * 10 + 2
                };

            // The sheet is initialized before the handlers are attached, so any events raised
            // during its Initialize reach no handler here.
            ProjectSheet.Initialize();

            ProjectPoi.TouchEvent += ProjectPoiOnTouchEvent;
            ProjectSheet.CloseEvent += ProjectSheetOnCloseEvent;
        }

        /// <summary>
        /// Broadcasts the closing, then returns the POI to Default and recomputes its opacity so
        /// the marker no longer appears selected.
        /// </summary>
        private void ProjectSheetOnCloseEvent(object sender, System.EventArgs eventArgs)
        {
            App.EventAggregator.GetEvent<ProjectSheetEvent>()
                .Publish(new ProjectSheetEventArgs
                {
                    Sender = ProjectSheet,
                    Opening = false
                });

            ProjectPoi.ButtonState = EButtonState.Default;
            ProjectPoi.CheckPoiOpacity();
        }

        private void ProjectPoiOnTouchEvent(object sender, System.EventArgs eventArgs)
        {
            // The POI toggles the sheet. Its touch has already flipped its state, so Pressed
            // opens: the opening is published before Open, and OpenEvent follows; Default closes.
            if (ProjectPoi.ButtonState == EButtonState.Pressed)
            {
                App.EventAggregator.GetEvent<ProjectSheetEvent>()
                    .Publish(new ProjectSheetEventArgs
                    {
                        Sender = ProjectSheet,
                        Opening = true
                    });
                ProjectSheet.Open();
                if (OpenEvent != null)
                {
                    OpenEvent.Invoke(this, new EventArgs());
                }
            }
            else
            {
                ProjectSheet.Close();
            }
        }

        /// <summary>
        /// Delegates to the sheet; the POI state is changed only when the sheet raises CloseEvent.
        /// </summary>
        public void Close()
        {
            ProjectSheet.Close();
        }
    }
}
