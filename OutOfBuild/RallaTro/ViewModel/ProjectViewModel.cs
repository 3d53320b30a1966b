/*
 * Pairs a project's map POI with its detail sheet, both built from ProjectData by Initialize,
 * which must run before any touch. Touching the POI opens or closes the sheet and announces an
 * opening through the app-wide ProjectSheetEvent. The sheet's own close event reports the closing
 * the same way and releases the POI.
 */
using System;
using RallaTro.Model;
using RallaTro.Model.Event;
using RallaTro.ViewModel.UiElements;

namespace RallaTro.ViewModel
{
	public class ProjectViewModel : BaseViewModel
	{
		public event EventHandler OpenEvent;

		public int Id;
		private ProjectModel _projectData = new ProjectModel();

		private PoiViewModel _projectPoi = new PoiViewModel();

		private ProjectSheetViewModel _projectSheet = new ProjectSheetViewModel();

		public ProjectModel ProjectData
		{
			get { return _projectData; }
			set { _projectData = value; OnPropertyChanged("ProjectData"); }
		}

		public PoiViewModel ProjectPoi
		{
			get { return _projectPoi; }
			set { _projectPoi = value; OnPropertyChanged("ProjectPoi"); }
		}

		public ProjectSheetViewModel ProjectSheet
		{
			get { return _projectSheet; }
			set { _projectSheet = value; OnPropertyChanged("ProjectSheet"); }
		}

		public void Initialize(System.Windows.Media.SolidColorBrush borderColor)
		{
			// Child ids derive from Id: with Id 7 the POI gets 71 and the sheet 72.
			ProjectPoi = new PoiViewModel { DataModel = ProjectData, Id = Id*10 + 1 };
			ProjectSheet = new ProjectSheetViewModel { Model = ProjectData, BorderColor = borderColor, Id = Id*10 + 2 };
			ProjectSheet.Initialize();

			ProjectPoi.TouchEvent += ProjectPoiOnTouchEvent;
			ProjectSheet.CloseEvent += ProjectSheetOnCloseEvent;
		}

		private void ProjectSheetOnCloseEvent(object sender, EventArgs eventArgs)
		{
			App.EventAggregator.GetEvent<Model.Event.ProjectSheetEvent>().Publish(new ProjectSheetEventArgs { Sender = ProjectSheet, Opening = false});
			// Returning the POI to Default and refreshing its opacity keeps it in step with a
			// sheet closed from the sheet itself.
			ProjectPoi.ButtonState = EButtonState.Default;
			ProjectPoi.CheckPoiOpacity();
		}

		private void ProjectPoiOnTouchEvent(object sender, EventArgs eventArgs)
		{
			// The POI's state as it reaches this handler decides: Pressed publishes the opening,
			// opens the sheet and raises OpenEvent; any other state closes the sheet.
			if (ProjectPoi.ButtonState == EButtonState.Pressed)
			{
				App.EventAggregator.GetEvent<ProjectSheetEvent>().Publish(new ProjectSheetEventArgs { Sender = ProjectSheet, Opening = true });
				ProjectSheet.Open();
				if (OpenEvent != null) OpenEvent(this, new EventArgs());
			}
			else
				ProjectSheet.Close();
		}

		public void Close()
		{
			ProjectSheet.Close();
		}

	
	}
}
