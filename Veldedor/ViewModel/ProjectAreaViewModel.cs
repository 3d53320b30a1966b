/*
 * Turns database project, timeline and image records into one map area with project markers, a
 * date slider and a tabbed information sheet. Initialize builds ProjectCollection first, because
 * the date slider handlers and InitializeSheet both read it; Title, Id and BorderColor must
 * already be set, since projects and the sheet copy them. Touching the area opens it and raises it
 * above the others, and Reset minimizes it again. When a project opens, it can move the slider
 * forward, and each date change hides the projects that are later than the selected date. Areas
 * share z-order through the ZIndexEvent published in OnManipulationStarting.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Veldedor.Core.Helpers;
using Veldedor.Core.Model;
using Veldedor.Data.Domain;
using Veldedor.Data.Helper;
using Veldedor.Data.Repositories;
using Veldedor.Model;
using Veldedor.Model.Event;
using Veldedor.Modules.Model;
using Veldedor.ViewModel.UiElements;
using Veldedor.ViewModel.UiElements.Button;
using Veldedor.ViewModel.UiElements.Slider;
using NLog;

namespace Veldedor.ViewModel
{
    public class ProjectAreaViewModel : BaseVisualViewModel
    {
         #region Members

        private EProjectAreaState _projectAreaState;
        private bool _hitTestVisible;
        private string _uriSource;
        private ProjectAreaSheetViewModel _associatedSheet;
        private DateSliderViewModel _associatedDateSlider;

        private string _title;
        private SolidColorBrush _borderColor;
        /// <summary>
        /// Base for the ids of this area's projects (Id * 100 + index) in both Initialize
        /// overloads.
        /// </summary>
        public int Id;
        /// <summary>
        /// Taken from the first project only and read by InitializeSheet to decide whether an ANRU
        /// tab is built.
        /// </summary>
        public bool IsAnru;
        public bool IsOin;
        /// <summary>
        /// Read only by Reset: a filtered area returns to the Filtered state instead of Minimized.
        /// </summary>
        public bool Filtered;
        #endregion

        #region Properties

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public SolidColorBrush BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                OnPropertyChanged("BorderColor");
            }
        }

        public EProjectAreaState ProjectAreaState
        {
            get { return _projectAreaState; }
            set
            {
                _projectAreaState = value;
                OnPropertyChanged("ProjectAreaState");
            }
        }

        public bool HitTestVisible
        {
            get { return _hitTestVisible; }
            set
            {
                _hitTestVisible = value;
                OnPropertyChanged("HitTestVisible");
            }
        }

        public string UriSource
        {
            get { return _uriSource; }
            set
            {
                _uriSource = value;
                OnPropertyChanged("UriSource");
            }
        }

        public ProjectAreaSheetViewModel AssociatedSheet
        {
            get { return _associatedSheet; }
            set
            {
                _associatedSheet = value;
                OnPropertyChanged("AssociatedSheet");
            }
        }

        public DateSliderViewModel AssociatedDateSlider
        {
            get { return _associatedDateSlider; }
            set
            {
                _associatedDateSlider = value;
                OnPropertyChanged("AssociatedDateSlider");
            }
        }
        #endregion

        #region Event

        public event EventHandler ResetEvent;
        public event EventHandler TouchEvent;
        #endregion

        #region Construtor

        public ProjectAreaViewModel()
        {
            // The close command runs the full Reset, so closing also closes any pressed project
            // and moves the area.
            TouchCommand = new DelegateCommand(OnTouch);
            CloseCommand = new DelegateCommand(Reset);
            ProjectAreaState = EProjectAreaState.Minimized;
            HitTestVisible = true;
            AssociatedSheet = new ProjectAreaSheetViewModel();
            AssociatedDateSlider = new DateSliderViewModel();
            // Every area subscribes, so a focus change published by any one area reaches all the
            // others.
            App.EventAggregator.GetEvent<ZIndexEvent>().Subscribe(OnFocusChanged);
        }
        #endregion
        #region Methode

        public TranslateTransform GetTranslation()
        {
            return null;
        }

        public ObservableCollection<ProjectViewModel> ProjectCollection { get; set; }

        /// <summary>
        /// Events published by project sheets are ignored by the type check, and this area's own
        /// event by the identity check. Another area taking focus drops this one to 5 if it is
        /// open, or to 0 if not. Both values are below the 10 that OnTouch and
        /// OnManipulationStarting set.
        /// </summary>
        private void OnFocusChanged(ZIndexEventArgs obj)
        {
            if (obj.Sender is ProjectAreaViewModel && obj.Sender != this)
            {
                // hide but allow project area to be clicked
                ZIndex = ProjectAreaState == EProjectAreaState.Open ? 5 : 0;
            }
        }

        public void Initialize(List<ProjectDB> projects, List<TimelineDB> timelines, List<ImageIdDB> imagesInformation, string information)
        {
            #region Initialize DateSlider

            // Only the first timeline's image sets the scale, so timelines must be non-empty and
            // the image must already be cached on disk. Otherwise this throws before any project
            // is built.
            var path = ImageManager.GetImagePath(timelines[0].ImageId);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Image cache manquante : " + path);
            }

            var img = new BitmapImage(new Uri(path));
            // Project positions are stored in the image's pixel space and scaled to the 500-unit
            // map; for a 1000 x 800 pixel image, scaleX is 0.5 and scaleY is 0.625 whatever its DPI.
            var scaleX = 500.0 / img.PixelWidth ; // Size of the map will ALWAYS be 500 X 500
            var scaleY = 500.0 / img.PixelHeight ;

            // The collection is replaced even when projects is null or empty, so the later loops
            // and GetPoiOfType always see an empty collection rather than null.
            ProjectCollection = new ObservableCollection<ProjectViewModel>();
            if (projects != null && projects.Count > 0)
            {
                // ANRU and OIN membership is read from the first project alone. The other
                // projects' flags are not checked.
                IsAnru = projects[0].IsANRU;
                IsOin = projects[0].IsOIN;

                var count = 0;
                foreach (var iter in projects)
                {
                    var model = new ProjectModel
                    {
                        Info = iter.Information,
                        PoiType = IntToEPoiPicto.Convert(iter.Category),
                        Title = iter.Name,
                        ProjectSite = Title,
                        DateYear = iter.Date,
                        ImageList = new List<string>()
                    };

                    foreach (var image in iter.Images)
                    {
                        model.ImageList.Add(ImageManager.GetImagePath(image.Id));
                    }

                    var vm = new ProjectViewModel
                    {
                        ProjectData = model,
                        Id = Id * 100 + count,
                    };
                    // BorderColor is handed over here, so setting it after Initialize does not
                    // recolour existing projects.
                    vm.Initialize(BorderColor);
                    ProjectCollection.Add(vm);

                    vm.OpenEvent += ProjectOnOpenEvent;

                    // The stored position is scaled into the 500-unit map and then shifted 20
                    // units left and up. For example, with scaleX 0.5, PositionX 400 gives X =
                    // 180.
                    vm.ProjectPoi.ScreenPos =
                            new Point(iter.PositionX * scaleX - 20,
                                      iter.PositionY * scaleY - 20);
                    // Each project's sheet starts 100 units to the right of the area's current
                    // point, with InitPoint and CurrentPoint equal.
                    var refPoint = new RefPoint();
                    refPoint.InitPoint = new Point(ScreenPos.CurrentPoint.X + 100, ScreenPos.CurrentPoint.Y);
                    refPoint.CurrentPoint = new Point(ScreenPos.CurrentPoint.X + 100, ScreenPos.CurrentPoint.Y);

                    vm.ProjectSheet.ScreenPos = refPoint;
                    count++;
                }
            }
            // Timelines are ordered chronologically, year first and then month, so the slider
            // buttons follow date order whatever order the database returned.
            AssociatedDateSlider.InitializeCircle(timelines.OrderBy(t => t.Year).ThenBy(t => t.Month).ToList());

            // The handler is attached before the first button is touched, so if that selection
            // raises DateChanged, visibility and UriSource are already updated.
            AssociatedDateSlider.DateChanged += AssociatedDateSliderOnDateChanged;
            AssociatedDateSlider.BtnCollection[0].TouchCommand.Execute(null);
            #endregion

            #region Initialize Sheet

            // Runs after ProjectCollection is filled, because the sheet tabs are built from the
            // projects' categories.
            InitializeSheet(imagesInformation, information);

            #endregion
        }

        /// <summary>
        /// Builds fifteen fixed projects with years drawn at random from 2000 to 2049 (the upper
        /// bound of Random.Next is exclusive), then overrides their categories and marker positions
        /// by index. The seed is the current millisecond, so only 1000 different year sequences are
        /// possible.
        /// </summary>
        public void Initialize()
        {
            ProjectCollection = new ObservableCollection<ProjectViewModel>();

            var random = new Random(DateTime.Now.Millisecond);
            for (var i = 0; i < 15; i++)
            {
                var model = new ProjectModel
                {
                    Title = "EXTENSION DU SQUARE FOURIER",
                    DateMonth = "JUIN",
                    DateYear = random.Next(2000, 2050),
                    ProjectSite = Title,
                    PoiType = EPoiPicto.Economie,
                    Info =
                        "Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. " +
                        "Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar " +
                        "massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada " +
                        "rhoncus justo,Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. " +
                        "Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar " +
                        "massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada " +
                        "rhoncus justo,",
                    ImageList =
                        new List<string>
                        {
                            "pack://siteoforigin:,,,/Ressources/Image.png",
                            "pack://siteoforigin:,,,/Ressources/VisuProjet01.jpg",
                            "pack://siteoforigin:,,,/Ressources/VisuProjet02.jpg",
                            "pack://siteoforigin:,,,/Ressources/VisuProjet03.jpg"
                        }

                };
                var vm = new ProjectViewModel
                {
                    ProjectData = model,
                    Id = Id * 100 + i,
                };
                vm.Initialize(BorderColor); 
                var refPoint = new RefPoint();
                refPoint.CurrentPoint = new Point(ScreenPos.CurrentPoint.X + 100, ScreenPos.CurrentPoint.Y);
                refPoint.InitPoint = new Point(ScreenPos.CurrentPoint.X + 100, ScreenPos.CurrentPoint.Y);
                vm.ProjectSheet.ScreenPos = refPoint;

                ProjectCollection.Add(vm);
                vm.OpenEvent += ProjectOnOpenEvent;
            }

            // These indexed assignments need all fifteen entries to exist; changing the loop count
            // below 15 would throw here.
            ProjectCollection[0].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[0].ProjectData.Title = "MEURS";
            ProjectCollection[0].ProjectPoi.ScreenPos = new Point(450, 300);

            ProjectCollection[1].ProjectData.PoiType = EPoiPicto.Equipement;
            ProjectCollection[1].ProjectPoi.ScreenPos = new Point(300, 120);

            ProjectCollection[2].ProjectData.PoiType = EPoiPicto.Logement;
            ProjectCollection[2].ProjectPoi.ScreenPos = new Point(100, 120);

            ProjectCollection[3].ProjectData.PoiType = EPoiPicto.Mobilité;
            ProjectCollection[3].ProjectPoi.ScreenPos = new Point(150, 200);

            ProjectCollection[4].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[4].ProjectPoi.ScreenPos = new Point(450, 200);

            ProjectCollection[5].ProjectData.PoiType = EPoiPicto.Equipement;
            ProjectCollection[5].ProjectPoi.ScreenPos = new Point(250, 120);

            ProjectCollection[6].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[6].ProjectPoi.ScreenPos = new Point(320, 60);

            ProjectCollection[7].ProjectData.PoiType = EPoiPicto.Mobilité;
            ProjectCollection[7].ProjectPoi.ScreenPos = new Point(310, 170);

            ProjectCollection[8].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[8].ProjectPoi.ScreenPos = new Point(286, 293);

            ProjectCollection[9].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[9].ProjectPoi.ScreenPos = new Point(300, 412);

            ProjectCollection[10].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[10].ProjectPoi.ScreenPos = new Point(200, 200);

            ProjectCollection[11].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[11].ProjectPoi.ScreenPos = new Point(220, 200);

            ProjectCollection[12].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[12].ProjectPoi.ScreenPos = new Point(240, 200);

            ProjectCollection[13].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[13].ProjectPoi.ScreenPos = new Point(260, 200);

            ProjectCollection[14].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[14].ProjectPoi.ScreenPos = new Point(280, 200);

            // The information screen is set before InitializeSheet, so it is part of the sheet
            // when AssociatedSheet.Initialize runs.
            AssociatedSheet.InfoScreen = new InfoScreenViewModel
            {
                Info = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. In non facilisis nulla. Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar elementum hendrerit purus ac venenatis. Nulla pulvinarMaecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar elementum hendrerit purus ac venenatis. Nulla pulvinar "
            };
            InitializeSheet();
            
            // max starts at 0, and each year is at least 2000, so it ends as the latest random
            // year and becomes the last slider date.
            var max = 0;
            foreach (var iter in ProjectCollection)
            {
                max = Math.Max(max, iter.ProjectData.DateYear);
            }

            var testList = new List<int>
            {
                2009,
                2016,
                2024,
                max
            };

            AssociatedDateSlider.InitializeCircle(testList);
            AssociatedDateSlider.DateChanged += AssociatedDateSliderOnDateChanged;
            // The first button is given the area's current UriSource before it is touched, so the
            // date change handler copies that same Uri back.
            AssociatedDateSlider.BtnCollection[0].Uri = UriSource;
            AssociatedDateSlider.BtnCollection[0].TouchCommand.Execute(null);

            AssociatedSheet.InfoScreen.UriSource = "pack://siteoforigin:,,,/Ressources/miniMapRouget.jpg";
        }

        /// <summary>
        /// when a project change the max date
        /// </summary>
        private void ProjectOnOpenEvent(object sender, EventArgs eventArgs)
        {
            // Only an opened project that is later than the slider's current date moves the
            // slider. For example, with the slider at 2016, opening a 2020 project asks for the
            // nearest date after 2020, while a 2016 or 2009 project changes nothing.
            var project = (ProjectViewModel)sender;

            if (project.ProjectData.DateYear <= AssociatedDateSlider.CurrentDate) return;
            AssociatedDateSlider.GoToClosestSuperiorDate(project.ProjectData.DateYear);

        }

        /// <summary>
        /// Tabs are added in a fixed order: Economie, Mobilité, Equipement, Logement, then ANRU and
        /// OIN. A category tab and its screen exist only if at least one project has that type, so
        /// an area with only Logement and Economie projects gets the tabs [Economie, Logement]. A
        /// screen for an empty category is left as it was.
        /// </summary>
        private void InitializeSheet()
        {
            var sheetTabViewModels = new ObservableCollection<SheetTabViewModel>();
            #region Economie

            var economie = GetPoiOfType(EPoiPicto.Economie);
            if (economie.Count != 0)
            {
                sheetTabViewModels.Add(new SheetTabViewModel { ButtonType = EPoiPicto.Economie });
                AssociatedSheet.EconomieScreen = new SheetScreenViewModel
                {
                    PoiCollection = economie,
                    Type = EPoiPicto.Economie
                };

                AssociatedSheet.EconomieScreen.Initialize();
            }
            #endregion

            #region Mobilite

            var mobilite = GetPoiOfType(EPoiPicto.Mobilité);
            if (mobilite.Count != 0)
            {
                sheetTabViewModels.Add(new SheetTabViewModel { ButtonType = EPoiPicto.Mobilité });
                AssociatedSheet.MobiliteScreen = new SheetScreenViewModel
                {
                    PoiCollection = mobilite,
                    Type = EPoiPicto.Mobilité
                };

                AssociatedSheet.MobiliteScreen.Initialize();
            }
            #endregion

            #region Equipement

            var equipement = GetPoiOfType(EPoiPicto.Equipement);
            if (equipement.Count != 0)
            {
                sheetTabViewModels.Add(new SheetTabViewModel { ButtonType = EPoiPicto.Equipement });
                AssociatedSheet.EquipementScreen = new SheetScreenViewModel
                {
                    PoiCollection = equipement,
                    Type = EPoiPicto.Equipement
                };

                AssociatedSheet.EquipementScreen.Initialize();
            }
            #endregion

            #region Logement

            var logement = GetPoiOfType(EPoiPicto.Logement);
            if (logement.Count != 0)
            {
                sheetTabViewModels.Add(new SheetTabViewModel { ButtonType = EPoiPicto.Logement });
                AssociatedSheet.LogementScreen = new SheetScreenViewModel
                {
                    PoiCollection = logement,
                    Type = EPoiPicto.Logement
                };

                AssociatedSheet.LogementScreen.Initialize();
            }
            #endregion

            #region ANRU

            // The ANRU and OIN texts and images come from the repository rather than from the
            // projects, and each flag only controls whether that tab is created.
            if (IsAnru)
            {
                var repo = new ProjectZoneRepositories();
                var description = repo.GetAnruDescription();
                var uri = ImageManager.GetImagePath(repo.GetAnruImage());

                sheetTabViewModels.Add(new SheetTabViewModel{ ButtonType = EPoiPicto.ANRU});
                AssociatedSheet.AnruScreen = new InfoScreenViewModel
                {
                    Info = description,
                    UriSource = uri
                };
            }
            #endregion

            #region OIN
            if (IsOin)
            {
                var repo = new ProjectZoneRepositories();
                var description = repo.GetOinDescription();
                var uri = ImageManager.GetImagePath(repo.GetOinImage());

                sheetTabViewModels.Add(new SheetTabViewModel { ButtonType = EPoiPicto.OIN });
                AssociatedSheet.OinScreen = new InfoScreenViewModel
                {
                    Info = description,
                    UriSource = uri
                };
            }

            #endregion
            // Every screen and area value is assigned before AssociatedSheet.Initialize, which
            // runs last.
            AssociatedSheet.SheetBtnCollection = sheetTabViewModels;
            AssociatedSheet.AreaColor = BorderColor;
            AssociatedSheet.ColorBrush = BorderColor;
            AssociatedSheet.AreaTitle = Title;
            AssociatedSheet.PoiCount = ProjectCollection.Count;
            AssociatedSheet.Initialize();
        }

        /// <summary>
        /// InfoScreen is replaced before the shared InitializeSheet runs. Its image is then taken
        /// from the first entry of imagesInformation, and an empty list leaves UriSource unset.
        /// </summary>
        private void InitializeSheet(List<ImageIdDB> imagesInformation, string information)
        {
            #region Information

            AssociatedSheet.InfoScreen = new InfoScreenViewModel
            {
                Info = information
            };
            InitializeSheet();

            if(imagesInformation.Count > 0)
            {
                AssociatedSheet.InfoScreen.UriSource = ImageManager.GetImagePath(imagesInformation[0].Id);
            }

            #endregion
        }
        #region Helper

        /// <summary>
        /// Returns the markers whose project has the given type, in ProjectCollection order, or an
        /// empty list if there are none. ProjectCollection must already be created.
        /// </summary>
        private List<PoiViewModel> GetPoiOfType(EPoiPicto ePoiPicto)
        {
            var result = new List<PoiViewModel>();

            foreach (var iter in ProjectCollection)
            {
                if (iter.ProjectData.PoiType == ePoiPicto)
                {
                    result.Add(iter.ProjectPoi);
                }
            }
            return result;
        }

        /// <summary>
        /// ZIndex 10 places the opened area above areas at 5 or 0. HitTestVisible false is the only
        /// other state change before TouchEvent is raised.
        /// </summary>
        private void OnTouch()
        {
            ProjectAreaState = EProjectAreaState.Open;
            HitTestVisible = false;
            ZIndex = 10;
            // GC.GetTotalMemory(true) forces a full collection before measuring, so this log line
            // has a cost on every touch.
            LogManager.GetCurrentClassLogger().Info("Apr O Area :" + GC.GetTotalMemory(true));

            if (TouchEvent != null)
            {
                TouchEvent.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Update project opacity and change uri of the minimum slider btn when the selected date change
        /// </summary>
        private void AssociatedDateSliderOnDateChanged(object sender, EventArgs eventArgs)
        {
            // A project is visible only if its year is not later than the selected date. For
            // example, with the slider at 2016, projects from 2009 and 2016 show and one from 2024
            // hides; a hidden project that was pressed is closed as well.
            foreach (var iter in ProjectCollection)
            {
                iter.ProjectPoi.Visible = iter.ProjectData.DateYear <= AssociatedDateSlider.CurrentDate;

                if (!iter.ProjectPoi.Visible && iter.ProjectPoi.ButtonState == EButtonState.Pressed)
                {
                    iter.Close();
                }
            }
            // Only a slider button sender updates UriSource; any other sender leaves the current
            // image unchanged.
            var btnSource = sender as SliderBtnViewModel;
            if (btnSource != null)
            {
                UriSource = btnSource.Uri;
            }
        }

        /// <summary>
        /// This area takes ZIndex 10 and publishes itself, and every other area then lowers itself
        /// in OnFocusChanged.
        /// </summary>
        public void OnManipulationStarting()
        {
            ZIndex = 10;
            App.EventAggregator.GetEvent<ZIndexEvent>().Publish(new ZIndexEventArgs { Sender = this });
        }

        

        /// <summary>
        /// Closes any open projects first, then returns the area to Filtered when filtered out or
        /// Minimized otherwise, and moves it 250 units right and down from its initial point.
        /// </summary>
        public void Reset()
        {
            // Pressed projects are closed before the state changes, so no project sheet stays open
            // on a minimized area.
            foreach (var item in ProjectCollection)
            {
                if (item.ProjectPoi.ButtonState == EButtonState.Pressed)
                    item.Close();
            }

            ProjectAreaState = Filtered ? EProjectAreaState.Filtered : EProjectAreaState.Minimized;
            AssociatedSheet.Reset();
            // The new position is derived from InitPoint, not from the current point, so repeated
            // resets keep the area in the same place.
            ScreenPos.CurrentPoint = new Point(
                ScreenPos.InitPoint.X + 250, ScreenPos.InitPoint.Y + 250);
            HitTestVisible = true;
            ZIndex = 0;

            if (ResetEvent != null)
            {
                ResetEvent.Invoke(this, new EventArgs());
            }
        }

        public void Release()
        {
            // After this, ProjectCollection is empty, so Reset, the date handler and GetPoiOfType
            // loop over nothing.
            ProjectCollection.Clear();
            AssociatedSheet.Release();
        }
        #endregion
        #endregion
    }
}
