/*
 * Builds the top-level view state of a touch map screen: a collection of zones, free-standing
 * project points, points for transport lines shown over a date slider, and the ANRU and OIN info
 * panels. The constructor builds the network points from the repository first, then tries to load
 * zones and free points from the database, and replaces them with hard-coded collections if that
 * load throws. Sheet openings and closings arrive through the application-wide ProjectSheetEvent
 * and add or remove a matching entry in OpenedSheet and Link, keyed by the sheet's Id. Zone touch
 * and reset events keep _openedAreaId, an ordered list of open zone Ids, and mode button touches
 * switch the network, ANRU and OIN views on and off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using NLog;
using Veldedor.Core.Helpers;
using Veldedor.Core.Model;
using Veldedor.Data.Helper;
using Veldedor.Data.Domain;
using Veldedor.Data.Repositories;
using Veldedor.Model;
using Veldedor.Model.Event;
using Veldedor.Modules.Model;
using Veldedor.ViewModel.UiElements;
using Veldedor.ViewModel.UiElements.Slider;

namespace Veldedor.ViewModel
{
    public class ShellViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts at Default; OnTouch flips it between Default and Pressed, and the ButtonState
        /// property raises the change notification.
        /// </summary>
        private EButtonState _buttonState = EButtonState.Default;
        /// <summary>
        /// Backing field for NetworkSlider. The NetworkVisible setter dereferences it, so it must
        /// be assigned before NetworkVisible is first set; InitializeNetwork does that during
        /// construction.
        /// </summary>
        private DateSliderViewModel _networkSlider;
        /// <summary>
        /// Created by the field initializer, so it already exists when InitializeNetwork subscribes
        /// OnModeTouch to its TouchEvent inside the constructor.
        /// </summary>
        private ModesViewModel _modesViewModel = new ModesViewModel();
        /// <summary>
        /// Bound to Test, which logs the heap size after forcing a full collection.
        /// </summary>
        public ICommand TestCommand { get; set; }
        private bool _networkVisible;
        private bool _anruVisible;
        /// <summary>
        /// Ids of the zones currently open, in opening order: OnAreaOpen appends, so index 0 is
        /// always the oldest, and OnAreaClose removes one entry. Being readonly, it can only be
        /// assigned in the constructor.
        /// </summary>
        private readonly List<int> _openedAreaId;
        /// <summary>
        /// Pack URI of the network map image for the slider date last selected; set by
        /// NetworkSliderOnDateChanged.
        /// </summary>
        private string _networkMap;
        /// <summary>
        /// Backing fields for the ANRU and OIN info panels; both are replaced as a pair by
        /// whichever initialization path runs.
        /// </summary>
        private InfoAnruOinViewModel _anruInfoViewModel;
        private InfoAnruOinViewModel _oinInfoViewModel;
        private bool _oinVisible;
        /// <summary>
        /// Backing field for IsManipulating; the constructor sets it to false through the property.
        /// </summary>
        private bool _isManipulating;
        /// <summary>
        /// The order of steps matters: commands and the OpenedSheet and Link collections come
        /// first, InitializeNetwork then builds NetworkPoi and NetworkSlider and hooks
        /// ModesViewModel, _openedAreaId is created before any zone exists, zones are loaded, and
        /// the event subscription comes last, once every collection the handler reads has been
        /// assigned.
        /// </summary>
        public ShellViewModel()
        {
            CloseCommand = new DelegateCommand(Close);
            TestCommand = new DelegateCommand(Test);
            TouchCommand = new DelegateCommand(OnTouch);
            // Assigned through the property rather than the field so a change notification is
            // raised.
            IsManipulating = false;
            // OpenedSheet and Link must exist before OnProjectSheetEvent can run, since every
            // branch of that handler adds to or removes from them.
            OpenedSheet = new ObservableCollection<ProjectSheetViewModel>();
            Link = new ObservableCollection<DynamicLinkViewModel>();


            // Runs outside the try block below, so only the zone and free-point loading has a
            // fallback; InitializeNetwork's own repository call is not guarded here.
            InitializeNetwork();

            // GetTotalMemory(false) reads the heap size without forcing a collection; together
            // with the matching log after loading it brackets the memory used by the zone load.
            LogManager.GetCurrentClassLogger().Info("Avant init :" + GC.GetTotalMemory(false));
            _openedAreaId = new List<int>();
            try
            {
                // On success this fills ProjectAreaCollection, FreePoi and both info view models
                // from the repository.
                InitializeUsingDb();
                LogManager.GetCurrentClassLogger().Info("Données chargées depuis le serveur");
            }
            catch (Exception e)
            {
                // Any exception type ends up here. InitializeUsingDummies then reassigns
                // ProjectAreaCollection, FreePoi and both info view models outright, so objects
                // built before the failure are no longer held by those properties.
                LogManager.GetCurrentClassLogger().Warn("Erreur InitializeUsingDb : " + e.Message + " - utilisation des Dummies");
               InitializeUsingDummies();
            }
            LogManager.GetCurrentClassLogger().Info("Après init :" + GC.GetTotalMemory(false));

            // OnProjectSheetEvent is called for every sheet opening or closing published through
            // the shared event aggregator, whether the sheet belongs to a zone, a free point or a
            // network point.
            App.EventAggregator.GetEvent<ProjectSheetEvent>().Subscribe(OnProjectSheetEvent);
        }


        /// <summary>
        /// Initialise le viewModel de la carte Network
        /// </summary>
        private void InitializeNetwork()
        {
            // The network project list is fetched once, then searched eight times by LigneId, for
            // 10, 3, 1, 5, 2, 4, 20 and 30, each search building one network point.
            List<ProjectTransportDB> networkProject = new ProjectZoneRepositories().GetNetworkProject();
            NetworkPoi = new ObservableCollection<ProjectViewModel>();
            // Default model used for every line that the repository does not return; its DateYear
            // of 2030 decides when NetworkSliderOnDateChanged shows such a point.
            ProjectModel projectModel =
                    new ProjectModel
                    {
                        Info =
                                "Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada rhoncus justo,Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada rhoncus justo,",
                        PoiType = EPoiPicto.Transports,
                        Title = "Gare Veldedor Centre",
                        ProjectSite = "Veldedor-Sur-Seine",
                        DateYear = 2030,
                        ImageList =
                                new List<string>
                        {
                            "pack://siteoforigin:,,,/Ressources/Image.png",
                            "pack://siteoforigin:,,,/Ressources/VisuProjet01.jpg",
                            "pack://siteoforigin:,,,/Ressources/VisuProjet02.jpg",
                            "pack://siteoforigin:,,,/Ressources/VisuProjet03.jpg"
                        }
                    };
            // Only a second reference to the same object, so every line that is missing from the
            // repository shares one ProjectModel instance.
            ProjectModel defaultProjectModel = projectModel;

            ProjectTransportDB line10 = null;
            // Takes the first project with LigneId 10; any later project with the same LigneId is
            // ignored.
            foreach (ProjectTransportDB projectTransportDB in networkProject)
            {
                if (projectTransportDB.LigneId == 10)
                {
                    line10 = projectTransportDB;
                    break;
                }
            }
            if (line10 != null)
            {
                projectModel = new ProjectModel
                               {
                                   Info = line10.Information,
                                   PoiType = EPoiPicto.Transports,
                                   Title = line10.Name,
                                   ProjectSite = "Veldedor-Sur-Seine",
                                   DateYear = line10.Date,
                                   ImageList = new List<string>()
                               };

                foreach (ImageIdDB image in line10.Images)
                {
                    // ImageManager turns each stored image Id into a path, keeping the order in
                    // which Images lists them.
                    projectModel.ImageList.Add(ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectModel = defaultProjectModel;
            }
            // Network points use negative Ids, -10 to -80 in steps of ten, while the database path
            // gives free points non-negative Ids and the dummy path 9900 to 9903, so link Ids
            // taken from these sheets stay apart.
            ProjectViewModel pVm = new ProjectViewModel { ProjectData = projectModel, Id = -10 };
            // BrushConverter.ConvertFrom returns object, so the result is cast to SolidColorBrush;
            // every network point uses the same border color.
            pVm.Initialize(
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#8D6CC8"));
            // The point sits at (813, 470) and its sheet 107 px to its right at (920, 470);
            // CurrentPoint and InitPoint start equal.
            pVm.ProjectPoi.ScreenPos = new Point(813, 470);
            pVm.ProjectSheet.ScreenPos = new RefPoint { CurrentPoint = new Point(920, 470), InitPoint = new Point(920, 470) };
            NetworkPoi.Add(pVm);

            ProjectTransportDB line3 = null;
            foreach (ProjectTransportDB projectTransportDB in networkProject)
            {
                if (projectTransportDB.LigneId == 3)
                {
                    line3 = projectTransportDB;
                    break;
                }
            }
            if (line3 != null)
            {
                projectModel = new ProjectModel
                               {
                                   Info = line3.Information,
                                   PoiType = EPoiPicto.Connexion,
                                   Title = line3.Name,
                                   ProjectSite = "Veldedor-Sur-Seine",
                                   DateYear = line3.Date,
                                   ImageList = new List<string>()
                               };

                foreach (ImageIdDB image in line3.Images)
                {
                    projectModel.ImageList.Add(ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectModel = defaultProjectModel;
            }
            pVm = new ProjectViewModel { ProjectData = projectModel, Id = -20 };
            pVm.Initialize(
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#8D6CC8"));
            // Point at (1213, 520), sheet 37 px to its right.
            pVm.ProjectPoi.ScreenPos = new Point(1213, 520);
            pVm.ProjectSheet.ScreenPos = new RefPoint { CurrentPoint = new Point(1250, 520), InitPoint = new Point(1250, 520) };
            NetworkPoi.Add(pVm);

            ProjectTransportDB line1 = null;
            foreach (ProjectTransportDB projectTransportDB in networkProject)
            {
                if (projectTransportDB.LigneId == 1)
                {
                    line1 = projectTransportDB;
                    break;
                }
            }
            if (line1 != null)
            {
                projectModel = new ProjectModel
                               {
                                   Info = line1.Information,
                                   PoiType = EPoiPicto.Connexion,
                                   Title = line1.Name,
                                   ProjectSite = "Veldedor-Sur-Seine",
                                   DateYear = line1.Date,
                                   ImageList = new List<string>()
                               };

                foreach (ImageIdDB image in line1.Images)
                {
                    projectModel.ImageList.Add(ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectModel = defaultProjectModel;
            }
            pVm = new ProjectViewModel { ProjectData = projectModel, Id = -30 };
            pVm.Initialize(
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#8D6CC8"));
            // Point at (395, 600), sheet 30 px to its right.
            pVm.ProjectPoi.ScreenPos = new Point(395, 600);
            pVm.ProjectSheet.ScreenPos = new RefPoint { CurrentPoint = new Point(425, 600), InitPoint = new Point(425, 600) };
            NetworkPoi.Add(pVm);

            ProjectTransportDB line5 = null;
            foreach (ProjectTransportDB projectTransportDB in networkProject)
            {
                if (projectTransportDB.LigneId == 5)
                {
                    line5 = projectTransportDB;
                    break;
                }
            }
            if (line5 != null)
            {
                projectModel = new ProjectModel
                               {
                                   Info = line5.Information,
                                   PoiType = EPoiPicto.Connexion,
                                   Title = line5.Name,
                                   ProjectSite = "Veldedor-Sur-Seine",
                                   DateYear = line5.Date,
                                   ImageList = new List<string>()
                               };

                foreach (ImageIdDB image in line5.Images)
                {
                    projectModel.ImageList.Add(ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectModel = defaultProjectModel;
            }
            pVm = new ProjectViewModel { ProjectData = projectModel, Id = -40 };
            pVm.Initialize(
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#8D6CC8"));
            // Unlike the other lines, the sheet at (570, 460) lies to the left of and below its
            // point at (700, 420).
            pVm.ProjectPoi.ScreenPos = new Point(700, 420);
            pVm.ProjectSheet.ScreenPos = new RefPoint { CurrentPoint = new Point(570, 460), InitPoint = new Point(570, 460) };
            NetworkPoi.Add(pVm);

            ProjectTransportDB line2 = null;
            foreach (ProjectTransportDB projectTransportDB in networkProject)
            {
                if (projectTransportDB.LigneId == 2)
                {
                    line2 = projectTransportDB;
                    break;
                }
            }
            if (line2 != null)
            {
                projectModel = new ProjectModel
                               {
                                   Info = line2.Information,
                                   PoiType = EPoiPicto.Connexion,
                                   Title = line2.Name,
                                   ProjectSite = "Veldedor-Sur-Seine",
                                   DateYear = line2.Date,
                                   ImageList = new List<string>()
                               };

                foreach (ImageIdDB image in line2.Images)
                {
                    projectModel.ImageList.Add(ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectModel = defaultProjectModel;
            }
            pVm = new ProjectViewModel { ProjectData = projectModel, Id = -50 };
            pVm.Initialize(
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#8D6CC8"));
            // Point at (880, 600), sheet 30 px to its right.
            pVm.ProjectPoi.ScreenPos = new Point(880, 600);
            pVm.ProjectSheet.ScreenPos = new RefPoint { CurrentPoint = new Point(910, 600), InitPoint = new Point(910, 600) };
            NetworkPoi.Add(pVm);

            ProjectTransportDB line4 = null;
            foreach (ProjectTransportDB projectTransportDB in networkProject)
            {
                if (projectTransportDB.LigneId == 4)
                {
                    line4 = projectTransportDB;
                    break;
                }
            }
            if (line4 != null)
            {
                projectModel = new ProjectModel
                               {
                                   Info = line4.Information,
                                   PoiType = EPoiPicto.Connexion,
                                   Title = line4.Name,
                                   ProjectSite = "Veldedor-Sur-Seine",
                                   DateYear = line4.Date,
                                   ImageList = new List<string>()
                               };

                foreach (ImageIdDB image in line4.Images)
                {
                    projectModel.ImageList.Add(ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectModel = defaultProjectModel;
            }
            pVm = new ProjectViewModel { ProjectData = projectModel, Id = -60 };
            pVm.Initialize(
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#8D6CC8"));
            // Point at (1325, 515), sheet 25 px to its right.
            pVm.ProjectPoi.ScreenPos = new Point(1325, 515);
            pVm.ProjectSheet.ScreenPos = new RefPoint { CurrentPoint = new Point(1350, 515), InitPoint = new Point(1350, 515) };
            NetworkPoi.Add(pVm);

            ProjectTransportDB line20 = null;
            foreach (ProjectTransportDB projectTransportDB in networkProject)
            {
                if (projectTransportDB.LigneId == 20)
                {
                    line20 = projectTransportDB;
                    break;
                }
            }
            if (line20 != null)
            {
                projectModel = new ProjectModel
                               {
                                   Info = line20.Information,
                                   PoiType = EPoiPicto.Transports,
                                   Title = line20.Name,
                                   ProjectSite = "Veldedor-Sur-Seine",
                                   DateYear = line20.Date,
                                   ImageList = new List<string>()
                               };

                foreach (ImageIdDB image in line20.Images)
                {
                    projectModel.ImageList.Add(ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectModel = defaultProjectModel;
            }
            pVm = new ProjectViewModel { ProjectData = projectModel, Id = -70 };
            pVm.Initialize(
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#8D6CC8"));
            // Sheet placed 20 px right of and 25 px below the point at (980, 100).
            pVm.ProjectPoi.ScreenPos = new Point(980, 100);
            pVm.ProjectSheet.ScreenPos = new RefPoint { CurrentPoint = new Point(1000, 125), InitPoint = new Point(1000, 125) };
            NetworkPoi.Add(pVm);

            ProjectTransportDB line30 = null;
            foreach (ProjectTransportDB projectTransportDB in networkProject)
            {
                if (projectTransportDB.LigneId == 30)
                {
                    line30 = projectTransportDB;
                    break;
                }
            }
            if (line30 != null)
            {
                projectModel = new ProjectModel
                               {
                                   Info = line30.Information,
                                   PoiType = EPoiPicto.Transports,
                                   Title = line30.Name,
                                   ProjectSite = "Veldedor-Sur-Seine",
                                   DateYear = line30.Date,
                                   ImageList = new List<string>()
                               };

                foreach (ImageIdDB image in line30.Images)
                {
                    projectModel.ImageList.Add(ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectModel = defaultProjectModel;
            }
            pVm = new ProjectViewModel { ProjectData = projectModel, Id = -80 };
            pVm.Initialize(
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#8D6CC8"));
            // Sheet placed 15 px right of and 15 px below the point at (1125, 625).
            pVm.ProjectPoi.ScreenPos = new Point(1125, 625);
            pVm.ProjectSheet.ScreenPos = new RefPoint { CurrentPoint = new Point(1140, 640), InitPoint = new Point(1140, 640) };
            NetworkPoi.Add(pVm);

            // NetworkSlider is assigned here, before anything sets NetworkVisible, whose setter
            // writes NetworkSlider.Visible.
            NetworkSlider = new DateSliderViewModel();

            // The two lists are paired by index: 2007 with the first map image, 2014 with the
            // second and 2030 with the third.
            NetworkSlider.InitializeStraight(
                    new List<int> { 2007, 2014, 2030 },
                    new List<string>
                    {
                        "pack://siteoforigin:,,,/Ressources/cartes/Transports/2007.png",
                        "pack://siteoforigin:,,,/Ressources/cartes/Transports/2014.png",
                        "pack://siteoforigin:,,,/Ressources/cartes/Transports/2030.png"
                    });
            // The handler is attached before the first button is touched, so any DateChanged
            // raised by that touch reaches NetworkSliderOnDateChanged and sets the point
            // visibility and NetworkMap.
            NetworkSlider.DateChanged += NetworkSliderOnDateChanged;
            // Selects the first entry of BtnCollection as the starting date.
            NetworkSlider.OnTouch(NetworkSlider.BtnCollection[0], new EventArgs());

            // Mode buttons drive network, ANRU and OIN visibility through OnModeTouch.
            ModesViewModel.TouchEvent += OnModeTouch;

          
        }
        
        /// <summary>
        /// Initialize le ViewModel a partir de collections codées en dur
        /// </summary>
        private void InitializeUsingDummies()
        {
            //ProjectArea
            ProjectAreaCollection = new ObservableCollection<ProjectAreaViewModel>
                                    {
                                            new ProjectAreaViewModel
                                            {
                                                    // In every dummy zone InitPoint.X is CurrentPoint.X
                                                    // minus 658, and in most InitPoint.Y is
                                                    // CurrentPoint.Y minus 250: (680, 200) gives (22,
                                                    // -50). The dummy zones do not set ScreenPosOrigin,
                                                    // unlike those loaded from the database.
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                CurrentPoint = new Point(680, 200),
                                                                InitPoint = new Point( 22, -50)
                                                            },
                                                    UriSource =
                                                            "pack://siteoforigin:,,,/Ressources/cartes/Concorde/carte-concorde.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#0F66A3"),
                                                    Title = "ZAC CONCORDE STALINGRAD",
                                                    Id = 0
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                    CurrentPoint = new Point(1200, 260),
                                                                    InitPoint = new Point(542, 5)
                                                            },
                                                    UriSource = "pack://siteoforigin:,,,/Ressources/miniMapRouget.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#FFBE45"),
                                                    Title = "ZAC SEINE-GARE-VELDEDOR",
                                                    IsOin = true,
                                                    Id = 3
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                CurrentPoint = new Point(1280, 110),
                                                                InitPoint = new Point(622, -140)
                                                            },
                                                    UriSource =
                                                            "pack://siteoforigin:,,,/Ressources/cartes/zacPortAnglais/zacPortAnglais.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#00CABC"),
                                                    Title = "ZAC PORT-A-L'ANGLAIS",
                                                    Id = 2,
                                                    IsOin = true
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                    CurrentPoint = new Point(1190, 55),
                                                                    InitPoint = new Point(532, -205)
                                                            },
                                                    UriSource =
                                                            "pack://siteoforigin:,,,/Ressources/cartes/dockPortAnglais/Docks-du-Port-Anglais.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#00CABC"),
                                                    Title = "DOCKS PORT-A-L'ANGLAIS",
                                                    Id = 1
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                    CurrentPoint = new Point(550, 375),
                                                                    InitPoint = new Point(-108, 125)
                                                            },
                                                    UriSource =
                                                            "pack://siteoforigin:,,,/Ressources/cartes/coteau/carte-coteau.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#A62959"),
                                                    Title = "COTEAU",
                                                    IsAnru = true,
                                                    Id = 4
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                    CurrentPoint = new Point(1280, 730),
                                                                    InitPoint = new Point( 622, 475)
                                                            },
                                                    UriSource = "pack://siteoforigin:,,,/Ressources/miniMapRouget.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#A24F4F"),
                                                    Title = "ZAC GARE ARDOINES",
                                                    Id = 5,
                                                    IsOin = true
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                    CurrentPoint = new Point(1150, 790),
                                                                    InitPoint = new Point(492, 540)
                                                            },
                                                    UriSource =
                                                            "pack://siteoforigin:,,,/Ressources/cartes/Balzac/carte-balzac.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#FF597D"),
                                                    Title = "ANRU - BALZAC",
                                                    Id = 6,
                                                    IsAnru = true
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                    CurrentPoint = new Point(470, 980),
                                                                    InitPoint = new Point(-188, 730)
                                                            },
                                                    UriSource =
                                                            "pack://siteoforigin:,,,/Ressources/cartes/Moulin/moulinvert.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#599138"),
                                                    Title = "MOULIN-VERT - PLATEAU",
                                                    IsAnru = true,
                                                    Id = 9
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                    CurrentPoint = new Point(600, 800),
                                                                    InitPoint = new Point(-58, 550)
                                                            },
                                                    UriSource =
                                                            "pack://siteoforigin:,,,/Ressources/cartes/Moulin/Secteur-Moulin-Vert.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#599138"),
                                                    Title = "MOULIN-VERT - SECTEUR",
                                                    IsAnru = true,
                                                    Id = 10
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                    CurrentPoint = new Point(475, 860),
                                                                    InitPoint = new Point(-183, 610)
                                                            },
                                                    UriSource =
                                                            "pack://siteoforigin:,,,/Ressources/cartes/Cherioux/carte-cherioux.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#599138"),
                                                    Title = "ZAC CHERIOUX",
                                                    Id = 7,
                                                    IsOin = true
                                            },
                                            new ProjectAreaViewModel
                                            {
                                                    ScreenPos =
                                                            new RefPoint
                                                            {
                                                                    CurrentPoint = new Point(1010, 890),
                                                                    InitPoint = new Point(352, 640)
                                                            },
                                                    UriSource =
                                                            "pack://siteoforigin:,,,/Ressources/cartes/Rouget/fondCarteRouget.jpg",
                                                    BorderColor =
                                                            (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F38"),
                                                    Title = "ZAC ROUGET-DE-LISLE",
                                                    IsAnru = true,
                                                    Id = 8
                                            }
                                    };
            // Dummy zones use the parameterless Initialize and get the same open and reset
            // handlers as database zones. In collection order the first zone with IsAnru set is
            // COTEAU (Id 4), which is the one OnModeTouch opens when ANRU mode is switched on.
            foreach (ProjectAreaViewModel projectAreaViewModel in ProjectAreaCollection)
            {
                projectAreaViewModel.Initialize();
                projectAreaViewModel.TouchEvent += OnAreaOpen;
                projectAreaViewModel.ResetEvent += OnAreaClose;
            }
            //ProjectSheet seul
            FreePoi = new ObservableCollection<ProjectViewModel>();
            // Seeded from the millisecond part of the clock, 0 to 999, so the dummy dates and
            // positions change from one run to the next.
            Random rnd = new Random(DateTime.Now.Millisecond);
            // Four free points, with Ids 9900 to 9903.
            for (int i = 0; i < 4; i++)
            {
                ProjectModel projectModel =
                        new ProjectModel
                        {
                            Title = "EXTENSION DU SQUARE FOURIER",
                            DateMonth = "JUIN",
                            DateYear = rnd.Next(2000, 2050),
                            ProjectSite = "Test",
                            PoiType = EPoiPicto.MQV,
                            Info =
                                    "Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada rhoncus justo,Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada rhoncus justo,",
                            ImageList =
                                    new List<string>
                                    {
                                            "pack://siteoforigin:,,,/Ressources/Image.png",
                                            "pack://siteoforigin:,,,/Ressources/VisuProjet01.jpg",
                                            "pack://siteoforigin:,,,/Ressources/VisuProjet02.jpg",
                                            "pack://siteoforigin:,,,/Ressources/VisuProjet03.jpg"
                                    }
                        };
                ProjectViewModel projectSheetViewModel = new ProjectViewModel { ProjectData = projectModel, Id = 9900 + i };
                projectSheetViewModel.Initialize(
                        (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F38"));
                // Sheet position is X in 500 to 1499 and Y in 300 to 799; InitPoint is filled in
                // just below.
                projectSheetViewModel.ProjectSheet.ScreenPos =
                        new RefPoint
                        {
                            CurrentPoint =
                                    new Point(
                                            rnd.Next(500, 1500),
                                            rnd.Next(300, 800))
                        };
                // InitPoint is the current position shifted 100 px to the right.
                projectSheetViewModel.ProjectSheet.ScreenPos.InitPoint =
                        new Point(
                                projectSheetViewModel.ProjectSheet.ScreenPos.CurrentPoint.X + 100,
                                projectSheetViewModel.ProjectSheet.ScreenPos.CurrentPoint.Y);
                // Point is a value type, so the POI position is a copy of the sheet's InitPoint
                // and does not follow later changes to it.
                projectSheetViewModel.ProjectPoi.ScreenPos = projectSheetViewModel.ProjectSheet.ScreenPos.InitPoint;
                FreePoi.Add(projectSheetViewModel);
            }

            // The two panels differ only by Mode and text.
            AnruInfoViewModel = new InfoAnruOinViewModel
                                {
                                    Mode = EMode.ANRU,
                                    Text =
                                            "Le portage des dossiers présentés devant l’Agence nationale de rénovation urbaine a été confié aux mairies. C’est donc la ville qui assure la cohérence et la coordination pour l’ensemble du dossier Anru, en lien étroit avec ses partenaires nationaux et locaux et avec son plan local de l’urbanisme voté en mai 2006 et son plan local de l’habitat.L’ANRU mène également des actions en faveur de l’insertion par l’emploi. L’ANRU agit pour le développement des internats de la réussite et de la culture scientifique, technique et industrielle au titre du Programme d’Investissement d’Avenir.",
                                };
            OinInfoViewModel = new InfoAnruOinViewModel
                               {
                                   Mode = EMode.OIN,
                                   Text = "Ici c'est le text OIN Le portage des dossiers présentés devant l’Agence nationale de rénovation urbaine a été confié aux mairies. C’est donc la ville qui assure la cohérence et la coordination pour l’ensemble du dossier Anru, en lien étroit avec ses partenaires nationaux et locaux et avec son plan local de l’urbanisme voté en mai 2006 et son plan local de l’habitat.L’ANRU mène également des actions en faveur de l’insertion par l’emploi. L’ANRU agit pour le développement des internats de la réussite et de la culture scientifique, technique et industrielle au titre du Programme d’Investissement d’Avenir.",
                               };
        }

        /// <summary>
        /// Loads zones, free projects and both info texts from the repository. Any exception thrown
        /// here, including from a single malformed row, is caught by the constructor, which then
        /// switches to the dummy collections.
        /// </summary>
        private void InitializeUsingDb()
        {
            ProjectZoneRepositories projectZoneRepositories = new ProjectZoneRepositories();

            List<ProjectZoneDB> projectZoneDbs = projectZoneRepositories.GetAllProjects();
            string anruDescription = projectZoneRepositories.GetAnruDescription();
            string oinDescription = projectZoneRepositories.GetOinDescription();

            // The info panels are assigned before the zones, so they are already replaced if a
            // later step throws.
            AnruInfoViewModel = new InfoAnruOinViewModel{ Mode = EMode.ANRU};
            AnruInfoViewModel.Text = anruDescription;
            OinInfoViewModel = new InfoAnruOinViewModel { Mode = EMode.OIN };
            OinInfoViewModel.Text = oinDescription;

            // Here a zone's Id is its position in ProjectAreaCollection. OnAreaOpen still finds a
            // zone by its Id, since the dummy zones' Ids are not their positions.
            int id = 0;
            ProjectAreaCollection = new ObservableCollection<ProjectAreaViewModel>();
            foreach (ProjectZoneDB projectZoneDb in projectZoneDbs)
            {
                // Nouvelle projectZone à afficher
                ProjectAreaViewModel vm = new ProjectAreaViewModel
                                          {
                                                  ScreenPos =
                                                          new RefPoint
                                                          {
                                                                  CurrentPoint =
                                                                          new Point(projectZoneDb.PositionX, projectZoneDb.PositionY),
                                                                  InitPoint =
                                                                          new Point(projectZoneDb.PositionX, projectZoneDb.PositionY)
                                                          },
                                                  ScreenPosOrigin =
                                                          new Point(projectZoneDb.PositionX, projectZoneDb.PositionY),
                                                  BorderColor =
                                                          (SolidColorBrush)new BrushConverter().ConvertFrom(projectZoneDb.Color),
                                                  Title = projectZoneDb.Name.ToUpper(),
                                                  Id = id
                                          };
                // The zone is added before Initialize, so it is already in the collection when its
                // projects, timelines and images are set up.
                ProjectAreaCollection.Add(vm);


                vm.Initialize(
                        projectZoneDb.Projects, projectZoneDb.Timelines, projectZoneDb.ImagesInformation,
                        projectZoneDb.Information);

                // Name and Subtitle are upper-cased with ToUpper, which throws on a null string
                // and therefore also triggers the fallback.
                vm.AssociatedSheet.InfoScreen.Subtitle = projectZoneDb.Subtitle.ToUpper();
                vm.TouchEvent += OnAreaOpen;
                vm.ResetEvent += OnAreaClose;
                // id counts zones here and keeps counting through the free projects below, so the
                // two sets never repeat a value.
                id++;
            }

            // Projects that belong to no zone become free points.
            List<ProjectDB> projectDbs = projectZoneRepositories.GetAreaLessProject();

            FreePoi = new ObservableCollection<ProjectViewModel>();
            foreach (ProjectDB p in projectDbs)
            {
                ProjectModel model = new ProjectModel
                                     {
                                             Info = p.Information,
                                             PoiType = IntToEPoiPicto.Convert(p.Category),
                                             Title = p.Name,
                                             ProjectSite = "Sans Zone",
                                             DateYear = p.Date,
                                             ImageList = new List<string>()
                                     };
                foreach (ImageIdDB image in p.Images)
                {
                    model.ImageList.Add(ImageManager.GetImagePath(image.Id));
                }
                // The Id is ten times the running counter: with three zones, the first free
                // project gets Id 30 and the next 40.
                ProjectViewModel pVm = new ProjectViewModel { ProjectData = model, Id = id * 10 };
                pVm.Initialize(
                        (SolidColorBrush)new BrushConverter().ConvertFrom("#8D6CC8"));
                // The point is drawn 20 px up and to the left of the stored position, and the
                // sheet at the position itself: a project stored at (500, 300) gets its point at
                // (480, 280) and its sheet at (500, 300). ScreenPosOrigin keeps the same starting
                // point.
                pVm.ProjectPoi.ScreenPos = new Point(p.PositionX - 20, p.PositionY - 20);
                pVm.ProjectPoi.ScreenPosOrigin = new Point(p.PositionX - 20, p.PositionY - 20);
                pVm.ProjectSheet.ScreenPos = new RefPoint
                                             {
                                                     CurrentPoint = new Point(p.PositionX, p.PositionY),
                                                     InitPoint =
                                                             new Point(p.PositionX, p.PositionY)
                                             };
                FreePoi.Add(pVm);
                id++;
            }
        }

        /// <summary>
        /// On opening, the sheet is searched for in each zone's ProjectCollection, then in FreePoi,
        /// then in NetworkPoi, and every match adds a link from the sheet to its owner plus an
        /// OpenedSheet entry. On closing, the sheet and the first link with its Id are removed.
        /// </summary>
        private void OnProjectSheetEvent(ProjectSheetEventArgs obj)
        {
            if (obj.Opening)
            {
                ProjectAreaViewModel parent = null;
                // Stops at the first zone whose ProjectCollection holds a project whose sheet is
                // the sender.
                foreach (ProjectAreaViewModel area in ProjectAreaCollection)
                {
                    ProjectViewModel ownerProject = null;
                    foreach (ProjectViewModel model in area.ProjectCollection)
                    {
                        if (model.ProjectSheet == obj.Sender)
                        {
                            ownerProject = model;
                            break;
                        }
                    }
                    if (ownerProject != null)
                    {
                        parent = area;
                        break;
                    }
                }
                // A zone's sheet is linked only while its zone is in the Open state; otherwise
                // nothing is added for it.
                if (parent != null && parent.ProjectAreaState == EProjectAreaState.Open)
                {
                    // Source and Dest reuse the sheet's and zone's RefPoint objects rather than
                    // copies, so the link follows either end when it moves.
                    Link.Add(new DynamicLinkViewModel { Id = obj.Sender.Id, Source = obj.Sender.ScreenPos, Dest = parent.ScreenPos });
                    OpenedSheet.Add(obj.Sender);
                }
                // Runs whether or not a zone match was found above.
                if (FreePoi != null)
                {
                    ProjectViewModel free = null;
                    foreach (ProjectViewModel model in FreePoi)
                    {
                        if (model.ProjectSheet == obj.Sender)
                        {
                            free = model;
                            break;
                        }
                    }

                    if (free != null)
                    {
                        // The free point's position is copied into a new RefPoint, so this end of
                        // the link stays where the point was when the sheet opened, while Source
                        // still follows the sheet.
                        Link.Add(
                                 new DynamicLinkViewModel
                                 {
                                         Id = obj.Sender.Id,
                                         Source = obj.Sender.ScreenPos,
                                         Dest =
                                                 new RefPoint
                                                 {
                                                         CurrentPoint = free.ProjectPoi.ScreenPos,
                                                         InitPoint = free.ProjectPoi.ScreenPos
                                                 }
                                 });
                        OpenedSheet.Add(obj.Sender);
                    }
                }
                // Network sheets are searched last; only this branch returns once it has added a
                // link.
                if (NetworkPoi != null)
                {
                    ProjectViewModel model = null;
                    foreach (ProjectViewModel networkPoi in NetworkPoi)
                    {
                        if (networkPoi.ProjectSheet == obj.Sender)
                        {
                            model = networkPoi;
                            break;
                        }
                    }
                    if (model != null)
                    {
                        // The link ends 20 px to the right of the network point's position.
                        Point fixPoint = new Point(model.ProjectPoi.ScreenPos.X + 20, model.ProjectPoi.ScreenPos.Y);
                        Link.Add(
                                 new DynamicLinkViewModel
                                 {
                                         Id = obj.Sender.Id,
                                         Source = obj.Sender.ScreenPos,
                                         Dest =
                                                 new RefPoint
                                                 {
                                                         CurrentPoint = fixPoint,
                                                         InitPoint = fixPoint
                                                 }
                                 });
                        OpenedSheet.Add(obj.Sender);
                        return;
                    }
                }
               

            }
            else
            {
                // ObservableCollection.Remove returns false and changes nothing when the sheet is
                // not in OpenedSheet.
                OpenedSheet.Remove(obj.Sender);
                DynamicLinkViewModel linkToRemove = null;
                // Only the first link with the sheet's Id is taken; Ids are compared, not object
                // references.
                foreach (DynamicLinkViewModel linkViewModel in Link)
                {
                    if (linkViewModel.Id == obj.Sender.Id)
                    {
                        linkToRemove = linkViewModel;
                        break;
                    }
                }
                if (linkToRemove != null)
                {
                    // Both ends are set to null before the link leaves the collection.
                    linkToRemove.Dest = null;
                    linkToRemove.Source = null;
                    Link.Remove(linkToRemove);
                }
            }
        }
        /// <summary>
        /// Handles a zone's TouchEvent. Senders that are not zones and zones already in
        /// _openedAreaId are ignored. If two or more zones are already open, the oldest is
        /// scheduled for Reset, and the new zone's Id is appended to the list.
        /// </summary>
        private void OnAreaOpen(object sender, EventArgs e)
        {
            ProjectAreaViewModel vm = sender as ProjectAreaViewModel;
            if (vm == null)
            {
                return;
            }
            foreach (int i in _openedAreaId)
            {
                if (vm.Id == i)
                {
                    return;
                }
            }

            // With open Ids [A, B], opening C schedules A's Reset and the list becomes [A, B, C];
            // A leaves the list only when OnAreaClose is called for it.
            if (_openedAreaId.Count > 1)
            {
                ProjectAreaViewModel projectarea = null;
                foreach (ProjectAreaViewModel projectAreaViewModel in ProjectAreaCollection)
                {
                    if (projectAreaViewModel.Id == _openedAreaId[0])
                    {
                        projectarea = projectAreaViewModel;
                        break;
                    }
                }
                if (projectarea != null)
                {
                    // The Task.Delay continuation runs off the UI thread, so Reset is marshalled
                    // back to it through the application Dispatcher, 100 ms after the touch.
                    Task.Delay(100).ContinueWith(
                            a =>
                            {
                                Application.Current.Dispatcher.InvokeAsync(projectarea.Reset);
                            });
                }
            }
            // The first zone to open keeps the ZIndex it already has.
            if (_openedAreaId.Count > 0)
            {
                // The oldest open zone is found by its Id, which is not its position among the
                // dummy zones. The new zone gets a ZIndex one above it.
                vm.ZIndex = ProjectAreaCollection.First(p => p.Id == _openedAreaId[0]).ZIndex + 1;
            }
            // Appended last so that index 0 stays the oldest open zone.
            _openedAreaId.Add(vm.Id);
        }
        /// <summary>
        /// Handles a zone's ResetEvent; returns early for a sender that is not a zone or when no
        /// zone is open.
        /// </summary>
        private void OnAreaClose(object sender, EventArgs e)
        {
            ProjectAreaViewModel vm = sender as ProjectAreaViewModel;
            if (vm == null || _openedAreaId.Count < 1)
            {
                return;
            }
            // No zone has Id -1, so a zone that was not open removes nothing.
            int toRemove = -1;

            // Looks for the sender's Id among the open Ids.
            foreach (int i in _openedAreaId)
            {
                if (vm.Id == i)
                {
                    toRemove = i;
                    break;
                }
            }
            // List.Remove deletes only the first matching entry and returns false when there is
            // none.
            _openedAreaId.Remove(toRemove);
        }
        /// <summary>
        /// Shows each network point whose year is at or before the slider date: with the slider at
        /// 2014, a line dated 2030 is hidden, and if its button was Pressed the point is closed
        /// too. The map image then changes only when the sender is a SliderBtnViewModel.
        /// </summary>
        private void NetworkSliderOnDateChanged(object sender, EventArgs eventArgs)
        {
            foreach (ProjectViewModel vm in NetworkPoi)
            {
                vm.ProjectPoi.Visible = vm.ProjectData.DateYear <= NetworkSlider.CurrentDate;
                if (vm.ProjectPoi.Visible == false && vm.ProjectPoi.ButtonState == EButtonState.Pressed)
                {
                    vm.Close();
                }
            }
            SliderBtnViewModel sliderBtnViewModel = sender as SliderBtnViewModel;
            if (sliderBtnViewModel != null)
            {
                NetworkMap = sliderBtnViewModel.Uri;
            }
        }

        /// <summary>
        /// OIN visibility always copies the OIN button state. Network visibility and the zone
        /// updates run only when the plan button's state differs from NetworkVisible, so repeated
        /// touches of other buttons leave the zones alone.
        /// </summary>
        private void OnModeTouch(object sender, EventArgs e)
        {
            OinVisible = ModesViewModel.OinBtn.ButtonState == EButtonState.Pressed;

            if (NetworkVisible != (ModesViewModel.PlanBtn.ButtonState == EButtonState.Pressed))
            {
                NetworkVisible = (ModesViewModel.PlanBtn.ButtonState == EButtonState.Pressed);
                if (NetworkVisible)
                {
                    // While the network map is shown, every zone is marked filtered, and zones
                    // still in the Minimized state are reset.
                    foreach (ProjectAreaViewModel projectAreaViewModel in ProjectAreaCollection)
                    {
                        projectAreaViewModel.Filtered = true;
                        if (projectAreaViewModel.ProjectAreaState == EProjectAreaState.Minimized)
                        {
                            projectAreaViewModel.Reset();
                        }

                    }
                }
                else
                {
                    // Leaving the network view clears Filtered on every zone, resets those in the
                    // Filtered state, and closes any network point left Pressed.
                    foreach (ProjectAreaViewModel projectAreaViewModel in ProjectAreaCollection)
                    {
                        projectAreaViewModel.Filtered = false;
                        if (projectAreaViewModel.ProjectAreaState == EProjectAreaState.Filtered)
                        {
                            projectAreaViewModel.Reset();
                        }
                       
                    }
                    foreach (ProjectViewModel vm in NetworkPoi)
                    {
                        if (vm.ProjectPoi.ButtonState == EButtonState.Pressed)
                        {
                            vm.Close();
                        }
                    }
                }
            }
            // This check reads AnruVisible before it is updated below: touching any other mode
            // button while ANRU mode is shown closes every free point.
            if (!Equals(sender, ModesViewModel.AnruBtn))
            {
                if (AnruVisible)
                {
                    // Runs from the last index down, so the loop still visits each point if a
                    // Close call shrinks FreePoi.
                    for (int i = FreePoi.Count - 1; i >= 0; i--)
                    {
                        FreePoi[i].Close();
                    }
                }
            }
            AnruVisible = ModesViewModel.AnruBtn.ButtonState == EButtonState.Pressed;
            // When the ANRU button itself turned ANRU mode on, the first zone in collection order
            // with IsAnru set is opened through its TouchCommand, unless its Id is already in
            // _openedAreaId.
            if (Equals(sender, ModesViewModel.AnruBtn))
            {
                if (AnruVisible)
                {
                    ProjectAreaViewModel anruProject = null;
                    foreach (ProjectAreaViewModel projectAreaViewModel in ProjectAreaCollection)
                    {
                        if (projectAreaViewModel.IsAnru)
                        {
                            anruProject = projectAreaViewModel;
                            break;
                        }
                    }
                    bool notYetOpened = true;
                    foreach (int i in _openedAreaId)
                    {
                        if (anruProject != null && anruProject.Id == i)
                        {
                            notYetOpened = false;
                            break;
                        }
                    }
                    if (anruProject != null && notYetOpened)
                    {
                        anruProject.TouchCommand.Execute(null);
                    }
                }
            }

        }
        /// <summary>
        /// Toggles between Default and Pressed; any other state becomes Pressed, since only Default
        /// maps to Pressed and all else to Default.
        /// </summary>
        private void OnTouch()
        {
            ButtonState = ButtonState == EButtonState.Default ? EButtonState.Pressed : EButtonState.Default;
        }

        /// <summary>
        /// Replaced as a whole by whichever initialization path runs; the zone handlers look zones
        /// up in it by Id.
        /// </summary>
        public ObservableCollection<ProjectAreaViewModel> ProjectAreaCollection { get; set; }


        /// <summary>
        /// Sheets currently open and linked, filled and emptied by OnProjectSheetEvent.
        /// </summary>
        public ObservableCollection<ProjectSheetViewModel> OpenedSheet { get; set; }

        /// <summary>
        /// One link per open sheet, keyed by the sheet's Id.
        /// </summary>
        public ObservableCollection<DynamicLinkViewModel> Link { get; set; }

        /// <summary>
        /// FreePoi holds the project points without a zone; NetworkPoi holds the eight transport
        /// line points.
        /// </summary>
        public ObservableCollection<ProjectViewModel> FreePoi { get; set; }
        public ObservableCollection<ProjectViewModel> NetworkPoi { get; set; }

        public EButtonState ButtonState
        {
            get { return _buttonState; }
            set
            {
                _buttonState = value;
                OnPropertyChanged("ButtonState");
            }
        }

        public DateSliderViewModel NetworkSlider
        {
            get { return _networkSlider; }
            set
            {
                _networkSlider = value;
                OnPropertyChanged("NetworkSlider");
            }
        }

        /// <summary>
        /// The setter also shows or hides the slider, so the slider must exist first.
        /// </summary>
        public bool NetworkVisible
        {
            get { return _networkVisible; }
            set
            {
                _networkVisible = value;
                // Slider visibility is written before this property's own change notification is
                // raised.
                NetworkSlider.Visible = value;
                OnPropertyChanged("NetworkVisible");
            }
        }

        /// <summary>
        /// Read by OnModeTouch before being overwritten, to find out whether ANRU mode was shown
        /// before the touch.
        /// </summary>
        public bool AnruVisible
        {
            get { return _anruVisible; }
            set
            {
                _anruVisible = value;
                OnPropertyChanged("AnruVisible");
            }
        }
        public string NetworkMap
        {
            get { return _networkMap; }
            set
            {
                _networkMap = value;
                OnPropertyChanged("NetworkMap");
            }
        }
        public InfoAnruOinViewModel AnruInfoViewModel
        {
            get { return _anruInfoViewModel; }
            set
            {
                _anruInfoViewModel = value;
                OnPropertyChanged("AnruInfoViewModel");
            }
        }
        public InfoAnruOinViewModel OinInfoViewModel
        {
            get { return _oinInfoViewModel; }
            set
            {
                _oinInfoViewModel = value;
                OnPropertyChanged("OinInfoViewModel");
            }
        }
        public ModesViewModel ModesViewModel
        {
            get { return _modesViewModel; }
            set
            {
                _modesViewModel = value;
                OnPropertyChanged("ModesViewModel");
            }
        }

        /// <summary>
        /// Mirrors the OIN button state, set on every mode touch.
        /// </summary>
        public bool OinVisible
        {
            get { return _oinVisible; }
            set
            {
                _oinVisible = value;
                OnPropertyChanged("OinVisible");
            }
        }   
        /// <summary>
        /// Raises a change notification on every set, even when the value does not change.
        /// </summary>
        public bool IsManipulating
        {
            get { return _isManipulating; }
            set
            {
                _isManipulating = value;
                OnPropertyChanged("IsManipulating");
            }
        }



        /// <summary>
        /// GetTotalMemory(true) forces a collection before measuring, unlike the constructor's two
        /// logs.
        /// </summary>
        private void Test()
        {
            LogManager.GetCurrentClassLogger().Info("Current memory :" + GC.GetTotalMemory(true));
        }

        /// <summary>
        /// Ends the WPF application through Application.Current.Shutdown.
        /// </summary>
        private void Close()
        {
            Application.Current.Shutdown();
        }
    }
}
