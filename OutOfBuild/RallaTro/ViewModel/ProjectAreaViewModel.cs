/*
 * Drives one project area on the map. It builds a ProjectViewModel for each stored project, groups
 * their points by type into the tabs of an associated sheet, and links a date slider that decides
 * which points are shown. An Initialize overload must run after Id, Title and BorderColor are set,
 * because it copies them into each project and into the sheet. Touching opens the area and raises
 * it to ZIndex 10. Starting a drag publishes a ZIndexEvent, so every other area drops back to 5 if
 * open or 0 otherwise. Reset closes active projects, collapses the area and moves it back near its
 * start position; Release empties it.
 */
using RallaTro.Core.Helpers;
using RallaTro.Core.Model;
using RallaTro.Data.Domain;
using RallaTro.Data.Helper;
using RallaTro.Data.Repositories;
using RallaTro.Model;
using RallaTro.Model.Event;
using RallaTro.Modules.Model;
using RallaTro.ViewModel.UiElements;
using RallaTro.ViewModel.UiElements.Slider;
using Microsoft.Practices.Prism.Commands;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RallaTro.ViewModel
{
    public class ProjectAreaViewModel : BaseVisualViewModel
    {
        #region Events

        /// <summary>
        /// Raised at the very end of Reset, after state, sheet, position and ZIndex have all been
        /// restored.
        /// </summary>
        public event EventHandler ResetEvent;

        /// <summary>
        /// Raised by OnTouch only after the area has been switched to Open and given ZIndex 10.
        /// </summary>
        public event EventHandler TouchEvent;

        #endregion Events

        #region Fields

        /// <summary>
        /// Multiplied by 100 and added to each project's index to form the project Id, so the fifth
        /// project of area 3 gets 304; ids of different areas stay apart only while an area holds
        /// fewer than 100 projects.
        /// </summary>
        public int Id;
        /// <summary>
        /// Read from the first project of the list only; when set, InitializeSheet adds the
        /// matching ANRU or OIN tab.
        /// </summary>
        public bool IsAnru;
        public bool IsOin;
        /// <summary>
        /// Chooses the state Reset returns to: Filtered when true, Minimized otherwise.
        /// </summary>
        public bool Filtered;
        private EProjectAreaState _projectAreaState;
        /// <summary>
        /// Cleared by OnTouch while the area is open and set back to true by Reset.
        /// </summary>
        private bool _hitTestVisible;
        /// <summary>
        /// Follows the Uri of the slider button that last raised DateChanged.
        /// </summary>
        private string _uriSource;
        private ProjectAreaSheetViewModel _associatedSheet;
        private DateSliderViewModel _associatedDateSlider;
        private string _title;
        private SolidColorBrush _borderColor;

        #endregion Fields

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

        /// <summary>
        /// Null until an Initialize overload runs; Reset, Release and GetPoiOfType all iterate it,
        /// so they need one of those calls first.
        /// </summary>
        public ObservableCollection<ProjectViewModel> ProjectCollection { get; set; }

        #endregion Properties

        /// <summary>
        /// The area starts minimized and touchable, with an empty sheet and slider that Initialize
        /// fills later.
        /// </summary>
        public ProjectAreaViewModel()
        {
            TouchCommand = new DelegateCommand(OnTouch);
            CloseCommand = new DelegateCommand(Reset);

            ProjectAreaState = EProjectAreaState.Minimized;
            HitTestVisible = true;

            AssociatedSheet = new ProjectAreaSheetViewModel();
            AssociatedDateSlider = new DateSliderViewModel();

            // Each area listens for the focus event that the other areas publish from
            // OnManipulationStarting.
            App.EventAggregator.GetEvent<ZIndexEvent>().Subscribe(OnFocusChanged);
        }

        private void OnFocusChanged(ZIndexEventArgs obj)
        {
            // Ignores events it sent itself and events from other sender types. An open area sinks
            // to 5 so it stays above minimized areas at 0 but below the area being dragged at 10.
            if (obj.Sender is ProjectAreaViewModel && !Equals(obj.Sender, this))
            {
                ZIndex = ProjectAreaState == EProjectAreaState.Open ? 5 : 0;
            }
        }

        /// <summary>
        /// timelines must hold at least one entry, since index 0 supplies the scaling image and the
        /// slider's first button. projects may be null or empty, in which case only the slider and
        /// the sheet are set up.
        /// </summary>
        public void Initialize(List<ProjectDB> projects, List<TimelineDB> timelines, List<ImageIdDB> imagesInformation, string information)
        {
            // The first timeline image gives the scale between stored project positions and the
            // 500-unit map: for an image 1000 pixels wide, scaleX is 0.5 whatever its DPI.
            BitmapImage img = new BitmapImage(new Uri(ImageManager.GetImagePath(timelines[0].ImageId)));
            double scaleX = 500.0 / img.PixelWidth;
            double scaleY = 500.0 / img.PixelHeight;

            ProjectCollection = new ObservableCollection<ProjectViewModel>();

            if (projects != null && projects.Count > 0)
            {
                // Only the first project's flags are used for the whole area.
                IsAnru = projects[0].IsANRU;
                IsOin = projects[0].IsOIN;

                int i = 0;
                foreach (ProjectDB project in projects)
                {
                    #region data

                    // ProjectSite takes the area's Title, not the project name, so Title has to be
                    // set before this runs.
                    ProjectModel data = new ProjectModel
                    {
                        Info = project.Information,
                        PoiType = IntToEPoiPicto.Convert(project.Category),
                        Title = project.Name,
                        ProjectSite = Title,
                        DateYear = project.Date,
                        ImageList = new List<string>()
                    };

                    // Each stored image id becomes a path, in the order the project lists them.
                    foreach (var image in project.Images)
                    {
                        data.ImageList.Add(ImageManager.GetImagePath(image.Id));
                    }

                    #endregion

                    ProjectViewModel vm = new ProjectViewModel
                    {
                        ProjectData = data,
                        Id = Id * 100 + i
                    };

                    // The project receives the area's BorderColor as it is now; changing
                    // BorderColor later does not reach projects that are already built.
                    vm.Initialize(BorderColor);
                    ProjectCollection.Add(vm);
                    // Subscribed so that opening a project dated after the slider's current date
                    // moves the slider forward.
                    vm.OpenEvent += ProjectOnOpenEvent;

                    // The stored position is scaled to the map and then shifted by 20 on each
                    // axis. With a 1000x800 image, stored (600, 400) becomes (600*0.5-20,
                    // 400*0.625-20) = (280, 230).
                    vm.ProjectPoi.ScreenPos = new Point(project.PositionX*scaleX-20, project.PositionY*scaleY-20);
                    // Every project's sheet gets the same spot, 100 to the right of the area's
                    // current point, with InitPoint equal to CurrentPoint.
                    vm.ProjectSheet.ScreenPos = new RefPoint {InitPoint = new Point(ScreenPos.CurrentPoint.X + 100, ScreenPos.CurrentPoint.Y), CurrentPoint = new Point(ScreenPos.CurrentPoint.X + 100, ScreenPos.CurrentPoint.Y)};

                    i++;
                }
            }

            AssociatedDateSlider.InitializeCircle(timelines);
            // The handler is attached before the first button's command runs, so any DateChanged
            // raised by that command already updates visibility and UriSource.
            AssociatedDateSlider.DateChanged += AssociatedDateSliderOnDateChanged;
            AssociatedDateSlider.BtnCollection[0].TouchCommand.Execute(null);

            // The sheet is built last because it groups the points of the now-filled
            // ProjectCollection by type.
            InitializeSheet(imagesInformation, information);
        }


        #region test
        /// <summary>
        /// Fills the area with 15 sample projects. Their text is fixed, each year is random from
        /// 2000 to 2049 (the upper bound of Next is exclusive), and each position is fixed. The
        /// sheet and a four-stop slider are then built the same way as in the data overload.
        /// </summary>
        public void Initialize()
        {
            ProjectCollection = new ObservableCollection<ProjectViewModel>();

            // Seeded from the current millisecond, so the years change from run to run.
            Random rnd = new Random(DateTime.Now.Millisecond);

            #region Test

            #region data

            for (int i = 0; i < 15; i++)
            {
                ProjectModel data = new ProjectModel
                {
                    Title = "EXTENSION DU SQUARE FOURIER",
                    DateMonth = "JUIN",
                    DateYear = rnd.Next(2000, 2050),
                    ProjectSite = Title,
                    PoiType = EPoiPicto.Economie,
                    Info = "Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, " +
                        "ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In " +
                        "elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla " +
                        "massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada " +
                        "rhoncus justo," +
                        "Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, " +
                        "ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In " +
                        "elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla " +
                        "massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada " +
                        "rhoncus justo,",
                    ImageList = new List<string>
                    {
                    "pack://siteoforigin:,,,/Ressources/Image.png",
                    "pack://siteoforigin:,,,/Ressources/VisuProjet01.jpg",
                    "pack://siteoforigin:,,,/Ressources/VisuProjet02.jpg",
                    "pack://siteoforigin:,,,/Ressources/VisuProjet03.jpg"
                    }
                };

                ProjectViewModel vm = new ProjectViewModel
                {
                    ProjectData = data,
                    Id = Id * 100 + i
                };
                vm.Initialize(BorderColor);
                // Unlike the data overload, the point position is not computed here; fixed
                // positions are assigned by index below.
                vm.ProjectSheet.ScreenPos = new RefPoint
                {
                    CurrentPoint = new Point(ScreenPos.CurrentPoint.X + 100, ScreenPos.CurrentPoint.Y),
                    InitPoint = new Point(ScreenPos.CurrentPoint.X + 100, ScreenPos.CurrentPoint.Y)
                };
                ProjectCollection.Add(vm);
                vm.OpenEvent += ProjectOnOpenEvent;
            }

            #endregion

            #region Position

            // Indexes 0 to 14 rely on the loop above having created exactly 15 entries; an entry
            // set to Equipement, Logement or Mobilite here makes that tab appear in the sheet.
            ProjectCollection[0].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[0].ProjectData.Title = "MEURS";
            ProjectCollection[0].ProjectPoi.ScreenPos = new Point(450, 300);

            ProjectCollection[1].ProjectData.PoiType = EPoiPicto.Equipement;
            ProjectCollection[1].ProjectPoi.ScreenPos = new Point(300, 120);

            ProjectCollection[2].ProjectData.PoiType = EPoiPicto.Logement;
            ProjectCollection[2].ProjectPoi.ScreenPos = new Point(100, 120);

            ProjectCollection[3].ProjectData.PoiType = EPoiPicto.Mobilite;
            ProjectCollection[3].ProjectPoi.ScreenPos = new Point(150, 200);

            ProjectCollection[4].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[4].ProjectPoi.ScreenPos = new Point(450, 200);

            ProjectCollection[5].ProjectData.PoiType = EPoiPicto.Equipement;
            ProjectCollection[5].ProjectPoi.ScreenPos = new Point(250, 120);

            ProjectCollection[6].ProjectData.PoiType = EPoiPicto.Economie;
            ProjectCollection[6].ProjectPoi.ScreenPos = new Point(320, 60);

            ProjectCollection[7].ProjectData.PoiType = EPoiPicto.Mobilite;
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

            #endregion

            #region associated sheet

            AssociatedSheet.InfoScreen = new InfoScreenViewModel
            {
                Info =
                    "Lorem ipsum dolor sit amet, consectetur adipiscing elit. In non facilisis nulla. " +
                    "Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, " +
                    "ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In " +
                    "elementum hendrerit purus ac venenatis. Nulla pulvinar elementum hendrerit purus ac venenatis. " +
                    "Nulla pulvinarMaecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, " +
                    "ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In " +
                    "elementum hendrerit purus ac venenatis. Nulla pulvinar elementum hendrerit purus ac venenatis. " +
                    "Nulla pulvinar "
            };

            InitializeSheet();

            #endregion

            #region associated date slider

            // The highest sample year becomes the last slider stop, so selecting that stop reveals
            // every point.
            int maxYear = 0;

            foreach (ProjectViewModel vm in ProjectCollection)
            {
                maxYear = Math.Max(maxYear, vm.ProjectData.DateYear);
            }


            List<int> test = new List<int> { 2009, 2016, 2024, maxYear };

            AssociatedDateSlider.InitializeCircle(test);
            AssociatedDateSlider.DateChanged += AssociatedDateSliderOnDateChanged;
            // The first button takes the area's UriSource as it stands before its command is
            // executed.
            AssociatedDateSlider.BtnCollection[0].Uri = UriSource;
            AssociatedDateSlider.BtnCollection[0].TouchCommand.Execute(null);

            AssociatedSheet.InfoScreen.UriSource = "pack://siteoforigin:,,,/Ressources/miniMapRouget.jpg";

            #endregion

            #endregion
        }

        #endregion

        private void ProjectOnOpenEvent(object sender, EventArgs eventArgs)
        {
            var project = (ProjectViewModel)sender;
            // Only moves the slider forward. With the current date at 2024, opening a project from
            // 2030 calls GoToClosestSuperiorDate(2030), while a project from 2020 changes nothing.
            if (project.ProjectData.DateYear <= AssociatedDateSlider.CurrentDate)
                return;

            AssociatedDateSlider.GoToClosestSuperiorDate(project.ProjectData.DateYear);
        }
        
        /// <summary>
        /// Initialise les fiches de tous les type possible
        /// </summary>
        private void InitializeSheet()
        {
            ObservableCollection<SheetTabViewModel> btnCollection = new ObservableCollection<SheetTabViewModel>();

            #region Economie

            // The same pois variable is reused for each type; each screen keeps the list it was
            // given.
            List<PoiViewModel> pois = GetPoiOfType(EPoiPicto.Economie);

            if (pois.Count != 0)
            {
                btnCollection.Add(new SheetTabViewModel()
                {
                    ButtonType = EPoiPicto.Economie
                });

                AssociatedSheet.EconomieScreen = new SheetScreenViewModel
                {
                    PoiCollection = pois,
                    Type = EPoiPicto.Economie
                };

                AssociatedSheet.EconomieScreen.Initialize();
            }

            #endregion

            #region Mobilite

            pois = GetPoiOfType(EPoiPicto.Mobilite);
            if (pois.Count != 0)
            {
                btnCollection.Add(new SheetTabViewModel()
                {
                    ButtonType = EPoiPicto.Mobilite
                });

                AssociatedSheet.MobiliteScreen = new SheetScreenViewModel
                {
                    PoiCollection = pois,
                    Type = EPoiPicto.Mobilite
                };

                AssociatedSheet.MobiliteScreen.Initialize();
            }

            #endregion

            #region Equipement

            pois = GetPoiOfType(EPoiPicto.Equipement);
            if (pois.Count != 0)
            {
                btnCollection.Add(new SheetTabViewModel()
                {
                    ButtonType = EPoiPicto.Equipement
                });

                AssociatedSheet.EquipementScreen = new SheetScreenViewModel
                {
                    PoiCollection = pois,
                    Type = EPoiPicto.Equipement
                };

                AssociatedSheet.EquipementScreen.Initialize();
            }

            #endregion

            #region Logement

            pois = GetPoiOfType(EPoiPicto.Logement);
            if (pois.Count != 0)
            {
                btnCollection.Add(new SheetTabViewModel()
                {
                    ButtonType = EPoiPicto.Logement
                });

                AssociatedSheet.LogementScreen = new SheetScreenViewModel
                {
                    PoiCollection = pois,
                    Type = EPoiPicto.Logement
                };

                AssociatedSheet.LogementScreen.Initialize();
            }

            #endregion
            
            #region Anru

            if (IsAnru)
            {
                // The ANRU and OIN screens take their text and image from the repository rather
                // than from the area's projects.
                ProjectZoneRepositories dbManager = new ProjectZoneRepositories();
                string info = dbManager.GetAnruDescription();
                string infoImageUrl = ImageManager.GetImagePath(dbManager.GetAnruImage());

                btnCollection.Add(new SheetTabViewModel
                {
                    ButtonType = EPoiPicto.Anru
                });

                AssociatedSheet.AnruScreen = new InfoScreenViewModel
                {
                    Info = info,
                    UriSource = infoImageUrl
                };
            }

            #endregion

            #region Oin

            if (IsOin)
            {
                ProjectZoneRepositories dbManager = new ProjectZoneRepositories();
                string info = dbManager.GetOinDescription();
                string infoImageUrl = ImageManager.GetImagePath(dbManager.GetOinImage());

                btnCollection.Add(new SheetTabViewModel
                {
                    ButtonType = EPoiPicto.Oin
                });

                AssociatedSheet.OinScreen = new InfoScreenViewModel
                {
                    Info = info,
                    UriSource = infoImageUrl
                };
            }

            #endregion
            // The sheet receives its tabs, colours, title and count before its own Initialize
            // runs.
            AssociatedSheet.SheetBtnCollection = btnCollection;
            AssociatedSheet.AreaColor = BorderColor;
            AssociatedSheet.ColorBrush = BorderColor;
            AssociatedSheet.AreaTitle = Title;
            // Counts every project, including any whose type has no tab above.
            AssociatedSheet.PoiCount = ProjectCollection.Count;
            AssociatedSheet.Initialize();
        }

        /// <summary>
        /// Initialise les fiches de tous les type possible
        /// </summary>
        private void InitializeSheet(List<ImageIdDB> imagesInformation, string information)
        {
            AssociatedSheet.InfoScreen = new InfoScreenViewModel
            {
                Info = information
            };

            InitializeSheet();

            if (imagesInformation.Count > 0)
            {
                AssociatedSheet.InfoScreen.UriSource = ImageManager.GetImagePath(imagesInformation[0].Id);
            }

            
        }

        /// <summary>
        /// Retourne la liste de poi suivant leur type
        /// </summary>
        /// <returns></returns>
        private List<PoiViewModel> GetPoiOfType(EPoiPicto ePoiPicto)
        {
            List<PoiViewModel> l = new List<PoiViewModel>();

            foreach (ProjectViewModel vm in ProjectCollection)
            {
                if (vm.ProjectData.PoiType == ePoiPicto)
                {
                    l.Add(vm.ProjectPoi);
                }
            }

            return l;
        }

        /// <summary>
        /// Lorsque la zone est cliqué, on l'ouvre, on la passe au premier plan et on la désactive
        /// </summary>
        private void OnTouch()
        {
            ProjectAreaState = EProjectAreaState.Open;
            HitTestVisible = false;
            ZIndex = 10;
            // GC.GetTotalMemory(true) forces a full collection before it measures, so every touch
            // triggers one.
            LogManager.GetCurrentClassLogger().Info("Apr O Area :" + GC.GetTotalMemory(true));

            if (TouchEvent != null)
                TouchEvent(this, new EventArgs());
        }

        /// <summary>
        /// La date à changée, on rend visible les poi dont la date est inférieur ou égale à la date actuelle de l'element de slider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void AssociatedDateSliderOnDateChanged(object sender, EventArgs eventArgs)
        {
            foreach (ProjectViewModel vm in ProjectCollection)
            {
                vm.ProjectPoi.Visible = vm.ProjectData.DateYear <= AssociatedDateSlider.CurrentDate;

                if (!vm.ProjectPoi.Visible && vm.ProjectPoi.ButtonState == EButtonState.Active)
                {
                    vm.Close();
                }
            }

            SliderBtnViewModel target = sender as SliderBtnViewModel;

            if (target != null)
            {
                UriSource = target.Uri;
            }
        }

        /// <summary>
        /// Au debut du déplacement de la carte, la zone passe au premier plan
        /// </summary>
        public void OnManipulationStarting()
        {
            // The area raises itself to 10 and then tells the others through the event, so they
            // fall back to 5 or 0 in OnFocusChanged.
            ZIndex = 10;
            App.EventAggregator.GetEvent<ZIndexEvent>().Publish(new ZIndexEventArgs
            {
                Sender = this
            });
        }

        /// <summary>
        /// Fonction de reinitialisation de l'objet
        /// </summary>
        public void Reset()
        {
            // Only projects whose point is Active get Close; the others are left as they are.
            foreach (var projectViewModel in ProjectCollection)
            {
                if (projectViewModel.ProjectPoi.ButtonState == EButtonState.Active)
                {
                    projectViewModel.Close();
                }
            }

            ProjectAreaState = Filtered ? EProjectAreaState.Filtered : EProjectAreaState.Minimized;

            AssociatedSheet.Reset();

            // The area returns to InitPoint offset by 250 on each axis, not to InitPoint itself.
            ScreenPos.CurrentPoint = new Point(ScreenPos.InitPoint.X + 250, ScreenPos.InitPoint.Y + 250);

            HitTestVisible = true;
            ZIndex = 0;

            if (ResetEvent != null)
                ResetEvent(this, new EventArgs());
        }

        /// <summary>
        /// ProjectCollection must already exist; the cleared collection stays usable, while the
        /// sheet is released.
        /// </summary>
        public void Release()
        {
            ProjectCollection.Clear();
            AssociatedSheet.Release();
        }
    }
}
