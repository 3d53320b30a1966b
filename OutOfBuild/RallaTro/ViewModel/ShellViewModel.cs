/*
 * Builds and drives the main map screen: project zones, free-standing project points, and
 * transport-network points whose map image and visibility follow a date slider. The constructor
 * first builds the network points and slider from the network repository. It then loads zones,
 * free points and the Anru and Oin texts from the project repository, and only then subscribes to
 * the project sheet event. Zone touch and reset events keep an ordered list of open zone ids, and
 * the oldest zone is reset once a third one opens. Sheet events fill and empty OpenedSheet and
 * Link, and mode button touches switch the network view, the Oin and Anru flags, and close points
 * that no longer apply.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using RallaTro.Core.Model;
using RallaTro.Data.Domain;
using RallaTro.Data.Repositories;
using RallaTro.Helper;
using RallaTro.Model;
using RallaTro.Model.Event;
using RallaTro.Modules.Model;
using RallaTro.Modules.Service;
using RallaTro.ViewModel.UiElements;
using RallaTro.ViewModel.UiElements.Slider;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using RallaTro.Core.Helpers;
namespace RallaTro.ViewModel
{
    /// <summary>
    /// Holds the shell's bound state. Each hand-written property setter raises PropertyChanged with
    /// the property's name, even when the value is unchanged. The five collection properties are
    /// auto-properties that raise nothing when replaced, so they are all assigned during
    /// construction.
    /// </summary>
    public class ShellViewModel : BaseViewModel
    {
        /// <summary>
        /// Toggled between Default and Pressed by OnTouch; starts at Default.
        /// </summary>
        private EButtonState _buttonState = EButtonState.Default;
        /// <summary>
        /// Created in InitializeNetwork. The NetworkVisible setter writes to it, so it must exist
        /// before NetworkVisible is set.
        /// </summary>
        private DateSliderViewModel _networkSlider;
        /// <summary>
        /// Created at field initialisation, so InitializeNetwork can attach OnModeTouch to its
        /// TouchEvent. An instance assigned later through ModesViewModel gets no handler from this
        /// class.
        /// </summary>
        private ModesViewModel _modesViewModel = new ModesViewModel();
        /// <summary>
        /// Mirrors the Plan button. OnModeTouch changes it only when the button state differs from
        /// it.
        /// </summary>
        private bool _networkVisible;
        /// <summary>
        /// Holds the Anru button's last known state; OnModeTouch reads the old value before
        /// updating it.
        /// </summary>
        private bool _anruVisible;
        /// <summary>
        /// Ids of open zones in opening order, with the oldest at index 0. OnAreaOpen appends to it
        /// and reads index 0; OnAreaClose removes from it. Created in the constructor after
        /// InitializeNetwork and before InitializeUsingDb.
        /// </summary>
        private readonly List<int> _openedAreaId;
        /// <summary>
        /// Pack URI of the network map image, taken from the slider button that raised DateChanged.
        /// </summary>
        private string _networkMap;
        /// <summary>
        /// Text panel for the Anru mode, filled from the repository in InitializeUsingDb.
        /// </summary>
        private InfoAnruOinViewModel _anruInfoViewModel;
        /// <summary>
        /// Same panel type used for the Oin mode; the two are told apart by their Mode value.
        /// </summary>
        private InfoAnruOinViewModel _oinInfoViewModel;
        /// <summary>
        /// Mirrors the Oin button after each mode touch.
        /// </summary>
        private bool _oinVisible;
        /// <summary>
        /// Bound to Test, which only logs memory.
        /// </summary>
        public ICommand TestCommand { get; set; }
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

        public string NetworkMap
        {
            get { return _networkMap; }
            set
            {
                _networkMap = value;
                OnPropertyChanged("NetworkMap");
            }
        }

        public bool NetworkVisible
        {
            get { return _networkVisible; }
            set
            {
                _networkVisible = value;
                // Also shows or hides the slider. It throws NullReferenceException if
                // NetworkSlider has not been created yet.
                NetworkSlider.Visible = value;
                OnPropertyChanged("NetworkVisible");
            }
        }
        public bool AnruVisible
        {
            get { return _anruVisible; }
            set
            {
                _anruVisible = value;
                OnPropertyChanged("AnruVisible");
            }
        }

        public bool OinVisible
        {
            get { return _oinVisible; }
            set
            {
                _oinVisible = value;
                OnPropertyChanged("OinVisible");
            }
        }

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
        /// Zones on the map. Each zone's TouchEvent and ResetEvent are routed to OnAreaOpen and
        /// OnAreaClose.
        /// </summary>
        public ObservableCollection<ProjectAreaViewModel> ProjectAreaCollection { get; set; }
        /// <summary>
        /// Sheets that are open and linked to a zone, a free point or a network point;
        /// OnProjectSheetEvent adds and removes them.
        /// </summary>
        public ObservableCollection<ProjectSheetViewModel> OpenedSheet { get; set; }
        /// <summary>
        /// Lines drawn from an open sheet to its target. When the sheet closes, its line is found
        /// by the sheet's Id.
        /// </summary>
        public ObservableCollection<DynamicLinkViewModel> Link { get; set; }
        /// <summary>
        /// Points for projects that belong to no zone.
        /// </summary>
        public ObservableCollection<ProjectViewModel> FreePoi { get; set; }
        /// <summary>
        /// One point per transport line, shown or hidden by the slider date.
        /// </summary>
        public ObservableCollection<ProjectViewModel> NetworkPoi { get; set; } 

        /// <summary>
        /// The order matters. OpenedSheet and Link exist before any sheet event arrives. Network
        /// points exist before the slider's first date change reads them. The sheet event
        /// subscription comes last, after every collection it searches has been built.
        /// </summary>
        public ShellViewModel()
        {
            CloseCommand = new DelegateCommand(Close);
            TestCommand = new DelegateCommand(Test);
            TouchCommand = new DelegateCommand(OnTouch);
            OpenedSheet = new ObservableCollection<ProjectSheetViewModel>();
            Link = new ObservableCollection<DynamicLinkViewModel>();
            InitializeNetwork();
            // GetTotalMemory(false) reads the heap size without forcing a collection, so the two
            // log lines bracket the database load only roughly.
            NLog.LogManager.GetCurrentClassLogger().Info("Avant init :" + GC.GetTotalMemory(false));
            _openedAreaId = new List<int>();
            InitializeUsingDb();
            NLog.LogManager.GetCurrentClassLogger().Info("Après init :" + GC.GetTotalMemory(false));
            // OnProjectSheetEvent walks ProjectAreaCollection without a null check, so this
            // subscription must stay after InitializeUsingDb.
            App.EventAggregator.GetEvent<ProjectSheetEvent>().Subscribe(OnProjectSheetEvent);
        }

        /// <summary>
        /// Builds eight network points, one per transport line id, from GetNetworkProject. Each
        /// block looks up one line id and builds a ProjectModel from that line's name, text, year
        /// and images, or falls back to one shared instance. It then sets a fixed negative Id, the
        /// same purple border, and fixed screen places for the point and its sheet. Line ids 10, 20
        /// and 30 get the Velo picto; the others get Bus. The method ends by building the date
        /// slider and hooking the mode buttons.
        /// </summary>
        private void InitializeNetwork()
        {
            // The network repository is queried once, and all eight lookups below search that one
            // result.
            var data = new ProjectZoneRepositories();
            var networkLines = data.GetNetworkProject();

            NetworkPoi = new ObservableCollection<ProjectViewModel>();
            // Fallback used when a line id is absent from the result. Every absent line gets this
            // same instance, so all of them show its text, its images and the year 2030.
            var project = new ProjectModel()
            {
                Info =
                    @"Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada rhoncus justo,Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada rhoncus justo,",
                PoiType = EPoiPicto.Velo,
                Title = "Gare Veldedor Centre",
                ProjectSite = "Veldedor-Sur-Seine",
                DateYear = 2030,
                ImageList = new List<string>()
                            {
                                "pack://siteoforigin:,,,/Ressources/Image.png",
                                "pack://siteoforigin:,,,/Ressources/VisuProjet01.jpg",
                                "pack://siteoforigin:,,,/Ressources/VisuProjet02.jpg",
                                "pack://siteoforigin:,,,/Ressources/VisuProjet03.jpg"
                            }
            };
            // FirstOrDefault gives null when no line has this id, which selects the fallback. If
            // several lines share the id, the first one wins.
            var metro = networkLines.FirstOrDefault(d => d.LigneId == 10);

            ProjectModel projectData;
            if (metro != null)
            {
                projectData =
                   new ProjectModel()
                   {
                       Info = metro.Information,
                       PoiType = EPoiPicto.Velo,
                       Title = metro.Name,
                       ProjectSite = "Veldedor-Sur-Seine",
                       DateYear = metro.Date,
                       ImageList = new List<string>()
                   };

                // Each image id becomes a path through ImageManager, in the order the line lists
                // them.
                foreach (ImageIdDB image in metro.Images)
                {
                    projectData.ImageList.Add(Data.Helper.ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectData = project;
            }

            // Network ids run from -10 to -80 in steps of ten. Being negative, they never equal a
            // zone id (0 upward) or a free point id (a non-negative multiple of ten).
            ProjectViewModel mod = new ProjectViewModel()
            {
                ProjectData = projectData,
                Id = -10
            };
            // Every network point gets the same border colour, #8D6CC8.
            mod.Initialize(new BrushConverter().ConvertFrom("#8D6CC8") as SolidColorBrush);
            // The point sits at fixed screen coordinates. Its sheet opens to the right at (920,
            // 470), with equal current and initial points.
            mod.ProjectPoi.ScreenPos = new Point(813, 470);
            mod.ProjectSheet.ScreenPos = new RefPoint()
            {
                CurrentPoint = new Point(920, 470),
                InitPoint = new Point(920, 470)
            };
            NetworkPoi.Add(mod);




            // Same steps for line id 3, giving id -20 and the Bus picto.
            var bus900A = networkLines.FirstOrDefault(d => d.LigneId == 3);
            if (bus900A != null)
            {
                projectData =
                   new ProjectModel()
                   {
                       Info = bus900A.Information,
                       PoiType = EPoiPicto.Bus,
                       Title = bus900A.Name,
                       ProjectSite = "Veldedor-Sur-Seine",
                       DateYear = bus900A.Date,
                       ImageList = new List<string>()
                   };

                foreach (ImageIdDB image in bus900A.Images)
                {
                    projectData.ImageList.Add(Data.Helper.ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectData = project;
            }

            mod = new ProjectViewModel()
            {
                ProjectData = projectData,
                Id = -20
            };
            mod.Initialize(new BrushConverter().ConvertFrom("#8D6CC8") as SolidColorBrush);
            mod.ProjectPoi.ScreenPos = new Point(1213, 520);
            mod.ProjectSheet.ScreenPos = new RefPoint()
            {
                CurrentPoint = new Point(1250, 520),
                InitPoint = new Point(1250, 520)
            };
            NetworkPoi.Add(mod);



            // Line id 1, giving id -30 and the Bus picto.
            var bus118 = networkLines.FirstOrDefault(d => d.LigneId == 1);
            if (bus118 != null)
            {
                projectData =
                   new ProjectModel()
                   {
                       Info = bus118.Information,
                       PoiType = EPoiPicto.Bus,
                       Title = bus118.Name,
                       ProjectSite = "Veldedor-Sur-Seine",
                       DateYear = bus118.Date,
                       ImageList = new List<string>()
                   };

                foreach (ImageIdDB image in bus118.Images)
                {
                    projectData.ImageList.Add(Data.Helper.ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectData = project;
            }

            mod = new ProjectViewModel()
            {
                ProjectData = projectData,
                Id = -30
            };
            mod.Initialize(new BrushConverter().ConvertFrom("#8D6CC8") as SolidColorBrush);
            mod.ProjectPoi.ScreenPos = new Point(395, 600);
            mod.ProjectSheet.ScreenPos = new RefPoint()
            {
                CurrentPoint = new Point(425, 600),
                InitPoint = new Point(425, 600)
            };
            NetworkPoi.Add(mod);



            // Line id 5, giving id -40. Here the sheet sits left of and below the point: (570,
            // 460) against (700, 420).
            var bus125 = networkLines.FirstOrDefault(d => d.LigneId == 5);
            if (bus125 != null)
            {
                projectData =
                   new ProjectModel()
                   {
                       Info = bus125.Information,
                       PoiType = EPoiPicto.Bus,
                       Title = bus125.Name,
                       ProjectSite = "Veldedor-Sur-Seine",
                       DateYear = bus125.Date,
                       ImageList = new List<string>()
                   };

                foreach (ImageIdDB image in bus125.Images)
                {
                    projectData.ImageList.Add(Data.Helper.ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectData = project;
            }

            mod = new ProjectViewModel()
            {
                ProjectData = projectData,
                Id = -40
            };
            mod.Initialize(new BrushConverter().ConvertFrom("#8D6CC8") as SolidColorBrush);
            mod.ProjectPoi.ScreenPos = new Point(700, 420);
            mod.ProjectSheet.ScreenPos = new RefPoint()
            {
                CurrentPoint = new Point(570, 460),
                InitPoint = new Point(570, 460)
            };
            NetworkPoi.Add(mod);

            // Line id 2, giving id -50 and the Bus picto.
            var bus125A = networkLines.FirstOrDefault(d => d.LigneId == 2);
            if (bus125A != null)
            {
                projectData =
                   new ProjectModel()
                   {
                       Info = bus125A.Information,
                       PoiType = EPoiPicto.Bus,
                       Title = bus125A.Name,
                       ProjectSite = "Veldedor-Sur-Seine",
                       DateYear = bus125A.Date,
                       ImageList = new List<string>()
                   };

                foreach (ImageIdDB image in bus125A.Images)
                {
                    projectData.ImageList.Add(Data.Helper.ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectData = project;
            }

            mod = new ProjectViewModel()
            {
                ProjectData = projectData,
                Id = -50
            };
            mod.Initialize(new BrushConverter().ConvertFrom("#8D6CC8") as SolidColorBrush);
            mod.ProjectPoi.ScreenPos = new Point(880, 600);
            mod.ProjectSheet.ScreenPos = new RefPoint()
            {
                CurrentPoint = new Point(910, 600),
                InitPoint = new Point(910, 600)
            };
            NetworkPoi.Add(mod);

            // Line id 4, giving id -60 and the Bus picto.
            var busA = networkLines.FirstOrDefault(d => d.LigneId == 4);
            if (busA != null)
            {
                projectData =
                   new ProjectModel()
                   {
                       Info = busA.Information,
                       PoiType = EPoiPicto.Bus,
                       Title = busA.Name,
                       ProjectSite = "Veldedor-Sur-Seine",
                       DateYear = busA.Date,
                       ImageList = new List<string>()
                   };

                foreach (ImageIdDB image in busA.Images)
                {
                    projectData.ImageList.Add(Data.Helper.ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectData = project;
            }

            mod = new ProjectViewModel()
            {
                ProjectData = projectData,
                Id = -60
            };
            mod.Initialize(new BrushConverter().ConvertFrom("#8D6CC8") as SolidColorBrush);
            mod.ProjectPoi.ScreenPos = new Point(1325, 515);
            mod.ProjectSheet.ScreenPos = new RefPoint()
            {
                CurrentPoint = new Point(1350, 515),
                InitPoint = new Point(1350, 515)
            };
            NetworkPoi.Add(mod);

            // Line id 20, giving id -70 and the Velo picto. The sheet is offset (20, 25) from the
            // point.
            var ter = networkLines.FirstOrDefault(d => d.LigneId == 20);
            if (ter != null)
            {
                projectData =
                   new ProjectModel()
                   {
                       Info = ter.Information,
                       PoiType = EPoiPicto.Velo,
                       Title = ter.Name,
                       ProjectSite = "Veldedor-Sur-Seine",
                       DateYear = ter.Date,
                       ImageList = new List<string>()
                   };

                foreach (ImageIdDB image in ter.Images)
                {
                    projectData.ImageList.Add(Data.Helper.ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectData = project;
            }

            mod = new ProjectViewModel()
            {
                ProjectData = projectData,
                Id = -70
            };
            mod.Initialize(new BrushConverter().ConvertFrom("#8D6CC8") as SolidColorBrush);
            mod.ProjectPoi.ScreenPos = new Point(980, 100);
            mod.ProjectSheet.ScreenPos = new RefPoint()
            {
                CurrentPoint = new Point(1000, 125),
                InitPoint = new Point(1000, 125)
            };
            NetworkPoi.Add(mod);

            // Line id 30, giving id -80 and the Velo picto. The sheet is offset (15, 15) from the
            // point.
            var tram = networkLines.FirstOrDefault(d => d.LigneId == 30);
            if (tram != null)
            {
                projectData =
                   new ProjectModel()
                   {
                       Info = tram.Information,
                       PoiType = EPoiPicto.Velo,
                       Title = tram.Name,
                       ProjectSite = "Veldedor-Sur-Seine",
                       DateYear = tram.Date,
                       ImageList = new List<string>()
                   };

                foreach (ImageIdDB image in tram.Images)
                {
                    projectData.ImageList.Add(Data.Helper.ImageManager.GetImagePath(image.Id));
                }
            }
            else
            {
                projectData = project;
            }

            mod = new ProjectViewModel()
            {
                ProjectData = projectData,
                Id = -80
            };
            mod.Initialize(new BrushConverter().ConvertFrom("#8D6CC8") as SolidColorBrush);
            mod.ProjectPoi.ScreenPos = new Point(1125, 625);
            mod.ProjectSheet.ScreenPos = new RefPoint()
            {
                CurrentPoint = new Point(1140, 640),
                InitPoint = new Point(1140, 640)
            };
            NetworkPoi.Add(mod);



            // Three slider stops, paired by position with three map images: 2007 with the first,
            // 2014 with the second and 2030 with the third.
            NetworkSlider = new DateSliderViewModel();
            NetworkSlider.InitializeStraight(new List<int>() { 2007, 2014, 2030 }, new List<string>()
            {
                @"pack://siteoforigin:,,,/Ressources/cartes/Transports/2007.png",
                @"pack://siteoforigin:,,,/Ressources/cartes/Transports/2014.png",
                @"pack://siteoforigin:,,,/Ressources/cartes/Transports/2030.png"
            });

            // Attached before the first touch below, so any DateChanged raised by that touch
            // already updates point visibility and NetworkMap.
            NetworkSlider.DateChanged += NetworkSliderOnDateChanged;
            // Touches the first stop, 2007. If that raises DateChanged, only points dated 2007 or
            // earlier start visible, which excludes every point using the 2030 fallback.
            NetworkSlider.OnTouch(NetworkSlider.BtnCollection[0], new EventArgs());

            // OnModeTouch reads ProjectAreaCollection and FreePoi, which are built later in the
            // constructor, so no mode touch may arrive before construction ends.
            ModesViewModel.TouchEvent += OnModeTouch;
        }

        /// <summary>
        /// Builds eleven fixed zones, four random free points, and fixed Anru and Oin texts. These
        /// are the same members that InitializeUsingDb fills from the repository.
        /// </summary>
        private void InitializeUsingDummies()
        {
            ProjectAreaCollection = new ObservableCollection<ProjectAreaViewModel>(){
                               new ProjectAreaViewModel()
                               {
                                   // For ten of the eleven zones, InitPoint is CurrentPoint moved
                                   // by (-658, -250); for example, 680 - 658 = 22 and 200 - 250 =
                                   // -50. The DOCKS zone uses -260 in Y.
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(680, 200),InitPoint = new Point(22,-50)}, 
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/cartes/Concorde/carte-concorde.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#0F66A3") as SolidColorBrush,
                                   Title = "ZAC CONCORDE STALINGRAD",
                                   Id = 0
                               },
                              new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(1200, 255),InitPoint = new Point(542,5)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/miniMapRouget.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#FFBE45") as SolidColorBrush,
                                   Title = "ZAC SEINE-GARE-VELDEDOR",
                                   IsAnru = true,
                                   Id = 3
                               },
                               new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(1280, 110),InitPoint = new Point(622,-140)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/cartes/zacPortAnglais/zacPortAnglais.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#00CABC") as SolidColorBrush,
                                   Title = "ZAC PORT-A-L'ANGLAIS",
                                   Id = 2,
                                   IsOin = true
                               },
                              new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(1190, 55),InitPoint = new Point(532,-205)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/cartes/dockPortAnglais/Docks-du-Port-Anglais.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#00CABC") as SolidColorBrush,
                                   Title = "DOCKS PORT-A-L'ANGLAIS",
                                   Id = 1
                               },
                              new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(550, 375),InitPoint = new Point(-108,125)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/cartes/coteau/carte-coteau.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#A62959") as SolidColorBrush,
                                   Title = "COTEAU",
                                   IsAnru = true,
                                   Id = 4
                               }, new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(1280, 725),InitPoint = new Point(622,475)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/miniMapRouget.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#A24F4F") as SolidColorBrush,
                                   Title = "ZAC GARE ARDOINES",
                                   Id = 5
                               },
                               new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(1150, 790),InitPoint = new Point(492,540)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/cartes/Balzac/carte-balzac.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#FF597D") as SolidColorBrush,
                                   Title = "ANRU - BALZAC",
                                   Id = 6,
                                   IsAnru = true
                               },
                               new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(470, 980),InitPoint = new Point(-188,730)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/cartes/Moulin/moulinvert.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#599138") as SolidColorBrush,
                                   Title = "MOULIN-VERT - PLATEAU",
                                   IsAnru = true,
                                   Id = 9

                               },
                               new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(600, 800),InitPoint = new Point(-58,550)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/cartes/Moulin/Secteur-Moulin-Vert.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#599138") as SolidColorBrush,
                                   Title = "MOULIN-VERT - SECTEUR",
                                   IsAnru = true,
                                   Id = 10
                               },
                               new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(475, 860),InitPoint = new Point(-183,610)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/cartes/Cherioux/carte-cherioux.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#599138") as SolidColorBrush,
                                   Title = "ZAC CHERIOUX",
                                   Id = 7,
                                   IsOin = true
                               },
                               new ProjectAreaViewModel()
                               {
                                   ScreenPos = new RefPoint{CurrentPoint = new Point(1010, 890),InitPoint = new Point(352,640)},
                                   UriSource = @"pack://siteoforigin:,,,/Ressources/cartes/Rouget/fondCarteRouget.jpg",
                                   BorderColor = new BrushConverter().ConvertFrom("#FF6F38") as SolidColorBrush,
                                   Title = "ZAC ROUGET-DE-LISLE",
                                   IsAnru = true,
                                   Id = 8
                               },
            };
            // Zones here use the parameterless Initialize, whereas the repository path passes
            // projects, timelines, images and text.
            foreach (var area in ProjectAreaCollection)
            {
                area.Initialize();
                // Each zone's touch and reset feed the open-zone list kept by OnAreaOpen and
                // OnAreaClose.
                area.TouchEvent += OnAreaOpen;
                area.ResetEvent += OnAreaClose;
            }

            FreePoi=new ObservableCollection<ProjectViewModel>();
            // Seeded with the current millisecond (0 to 999), so runs started in the same
            // millisecond of a second repeat the same layout.
            Random rand = new Random(DateTime.Now.Millisecond);
            // Four points with ids 9900 to 9903.
            for (int i = 0; i < 4; i++)
            {
                // DateYear uses Next(2000, 2050), whose upper bound is exclusive, so years run
                // from 2000 to 2049.
                var projData = new ProjectModel
                {
                    Title = "EXTENSION DU SQUARE FOURIER",
                    DateMonth = "JUIN",
                    DateYear = rand.Next(2000, 2050),
                    ProjectSite = "Test",
                    PoiType = EPoiPicto.Eco,
                    Info =
                        @"Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada rhoncus justo,Maecenas commodo felis non porttitor bibendum. Nullam ac elit tincidunt, ornare odio at, maximus nunc. Nunc cursus lectus ultrices ultrices venenatis. In elementum hendrerit purus ac venenatis. Nulla pulvinar massa risus, quis fringilla massa porta ac. Phasellus sodales neque eget elit interdum volutpat. Mauris malesuada rhoncus justo,",
                    ImageList = new List<string>()
                    {
                        @"pack://siteoforigin:,,,/Ressources/Image.png",
                        @"pack://siteoforigin:,,,/Ressources/VisuProjet01.jpg",
                        @"pack://siteoforigin:,,,/Ressources/VisuProjet02.jpg",
                        @"pack://siteoforigin:,,,/Ressources/VisuProjet03.jpg"
                    }
                };

                var viewModel = new ProjectViewModel {ProjectData = projData, Id = 9900 + i};
                viewModel.Initialize(new BrushConverter().ConvertFrom("#FF6F38") as SolidColorBrush);
                // The sheet lands at a random point with X in 500..1499 and Y in 300..799. Only
                // CurrentPoint is set here.
                viewModel.ProjectSheet.ScreenPos = new RefPoint()
                {
                    CurrentPoint = new Point(rand.Next(500, 1500), rand.Next(300, 800))
                };

                // InitPoint is 100 to the right of the sheet; a sheet at (700, 400) gets InitPoint
                // (800, 400).
                viewModel.ProjectSheet.ScreenPos.InitPoint = new Point(viewModel.ProjectSheet.ScreenPos.CurrentPoint.X + 100,
                    viewModel.ProjectSheet.ScreenPos.CurrentPoint.Y);
                // The point itself is placed at that InitPoint, so it sits 100 to the right of
                // where the sheet first appears.
                viewModel.ProjectPoi.ScreenPos = viewModel.ProjectSheet.ScreenPos.InitPoint;
                FreePoi.Add(viewModel);
            }

            // Fixed Anru panel text; the Oin panel below gets its own text.
            AnruInfoViewModel = new InfoAnruOinViewModel()
            {
                Mode = EMode.Anru,
                Text =
                    "Le portage des dossiers présentés devant l’Agence nationale de rénovation urbaine a été confié aux mairies. C’est donc la ville qui assure la cohérence et la coordination pour l’ensemble du dossier Anru, en lien étroit avec ses partenaires nationaux et locaux et avec son plan local de l’urbanisme voté en mai 2006 et son plan local de l’habitat.L’ANRU mène également des actions en faveur de l’insertion par l’emploi. L’ANRU agit pour le développement des internats de la réussite et de la culture scientifique, technique et industrielle au titre du Programme d’Investissement d’Avenir."
            };

            OinInfoViewModel = new InfoAnruOinViewModel()
            {
                Mode = EMode.Oin,
                Text =
                    "Ici c'est le text OIN Le portage des dossiers présentés devant l’Agence nationale de rénovation urbaine a été confié aux mairies. C’est donc la ville qui assure la cohérence et la coordination pour l’ensemble du dossier Anru, en lien étroit avec ses partenaires nationaux et locaux et avec son plan local de l’urbanisme voté en mai 2006 et son plan local de l’habitat.L’ANRU mène également des actions en faveur de l’insertion par l’emploi. L’ANRU agit pour le développement des internats de la réussite et de la culture scientifique, technique et industrielle au titre du Programme d’Investissement d’Avenir."
            };
        }

        /// <summary>
        /// Loads zones, the Anru and Oin texts, and zone-less projects from
        /// ProjectZoneRepositories. Zones get ids 0, 1, 2 and so on in load order. The same counter
        /// keeps rising through the zone-less projects, whose ids are ten times its value.
        /// </summary>
        private void InitializeUsingDb()
        {
            // A repository instance separate from the one used in InitializeNetwork.
            var data = new ProjectZoneRepositories();
            var projectZoneDbs = data.GetAllProjects();

            // Both texts come back as strings and are set after each panel is created with its
            // Mode.
            var anru = data.GetAnruDescription();
            var oin = data.GetOinDescription();
            AnruInfoViewModel = new InfoAnruOinViewModel(){Mode = EMode.Anru};
            AnruInfoViewModel.Text = anru;

            OinInfoViewModel = new InfoAnruOinViewModel() { Mode = EMode.Oin };
            OinInfoViewModel.Text = oin;

            // Shared counter: it gives the zone ids first, then, continuing from the zone count,
            // the free point ids.
            int index = 0;
            ProjectAreaCollection = new ObservableCollection<ProjectAreaViewModel>();
            // InitPoint is the stored position moved 658 left and 250 up, so a zone stored at
            // (1200, 255) gets InitPoint (542, 5). Name and Subtitle are upper-cased, so a null in
            // either throws NullReferenceException.
            foreach (ProjectZoneDB projectZoneDb in projectZoneDbs)
            {
                // Zone Id equals its position in ProjectAreaCollection, because index rises by one
                // per Add. OnAreaOpen finds a zone by its id, as the dummy zones' ids are not their
                // positions.
                var area =
                    new ProjectAreaViewModel()
                    {
                        ScreenPos =
                            new RefPoint
                            {
                                CurrentPoint = new Point(projectZoneDb.PositionX, projectZoneDb.PositionY),
                                InitPoint = new Point(projectZoneDb.PositionX - 250 - 408, projectZoneDb.PositionY - 250)
                            },
                            BorderColor = new BrushConverter().ConvertFrom(projectZoneDb.Color) as SolidColorBrush,
                            Title = projectZoneDb.Name.ToUpper(),
                            Id = index
                        };
                // Added before Initialize, so the zone is already in the collection when
                // Initialize runs with its projects, timelines, images and text.
                ProjectAreaCollection.Add(area);
                area.Initialize(projectZoneDb.Projects,projectZoneDb.Timelines, projectZoneDb.ImagesInformation, projectZoneDb.Information);
                // AssociatedSheet is read only after Initialize, and the upper-cased subtitle goes
                // onto its info screen.
                area.AssociatedSheet.InfoScreen.Subtitle = projectZoneDb.Subtitle.ToUpper();
                area.TouchEvent += OnAreaOpen;
                area.ResetEvent += OnAreaClose;
                index++;
            }
            ProjectModel projectData;
            // Projects with no zone become free points.
            var zoneLess = data.GetAreaLessProject();
            FreePoi = new ObservableCollection<ProjectViewModel>();
            foreach (ProjectDB db in zoneLess)
            {
                // Category ints map to a picto through IntToEPoiPicto. ProjectSite is the fixed
                // label "Sans Zone".
                projectData =
                    new ProjectModel()
                    {
                        Info = db.Information,
                        PoiType = IntToEPoiPicto.Convert(db.Category),
                         Title = db.Name,
                        ProjectSite = "Sans Zone",
                        DateYear = db.Date,
                        ImageList = new List<string>()
                    };

                foreach (ImageIdDB image in db.Images)
                {
                    projectData.ImageList.Add(Data.Helper.ImageManager.GetImagePath(image.Id));
                }
                // Id is index * 10. With 5 zones loaded, the first free point gets 50 and the next
                // gets 60.
                var mod = new ProjectViewModel() { ProjectData = projectData,Id = index*10};
                mod.Initialize(new BrushConverter().ConvertFrom("#8D6CC8") as SolidColorBrush);
                // The point is drawn 20 up and left of the stored position, while the sheet opens
                // at the position itself. A stored (600, 400) puts the point at (580, 380).
                mod.ProjectPoi.ScreenPos = new Point(db.PositionX- 20, db.PositionY - 20);
                mod.ProjectSheet.ScreenPos = new RefPoint()
                {
                    CurrentPoint = new Point(db.PositionX, db.PositionY),
                    InitPoint = new Point(db.PositionX, db.PositionY)
                };
                FreePoi.Add(mod);
                index++;
            }
        }

        /// <summary>
        /// On opening, looks for the sending sheet among zone projects, free points and network
        /// points, in that order. Each hit adds a link and adds the sheet to OpenedSheet. On
        /// closing, removes the sheet and the first link that carries its Id.
        /// </summary>
        private void OnProjectSheetEvent(ProjectSheetEventArgs obj)
        {
            if (obj.Opening)
            {
                ProjectAreaViewModel parentProjectArea = null;

                foreach (ProjectAreaViewModel projectAreaViewModel in ProjectAreaCollection)
                {
                    ProjectViewModel projectVM = null;
                    // The inner search stops at the first project whose sheet is the sender. The
                    // outer loop then stops at that project's zone.
                    foreach (ProjectViewModel projectViewModel in projectAreaViewModel.ProjectCollection)
                    {
                        if (projectViewModel.ProjectSheet == obj.Sender)
                        {
                            projectVM = projectViewModel;
                            break;
                        }
                    }
                    if (projectVM != null)
                    {
                        parentProjectArea = projectAreaViewModel;
                        break;
                    }
                }
                // A zone-project sheet is linked only while its zone is Open. Otherwise nothing is
                // added here, and unless the sheet is also a free or network sheet, it stays out
                // of OpenedSheet.
                if (parentProjectArea != null && parentProjectArea.ProjectAreaState == EProjectAreaState.Open)
                {
                    // The link runs from the sheet's position to the zone's position.
                    Link.Add(new DynamicLinkViewModel()
                    {
                        Id = obj.Sender.Id,
                        Source = obj.Sender.ScreenPos,
                        Dest = parentProjectArea.ScreenPos
                    });

                    OpenedSheet.Add(obj.Sender);
                }
                // The three searches do not exclude each other. A sheet found in more than one
                // list gets one link and one OpenedSheet entry per list.
                if (FreePoi != null)
                {
                    ProjectViewModel project = null;
                    foreach (var projectViewModel in FreePoi)
                    {
                        if(projectViewModel.ProjectSheet == obj.Sender)
                        {
                            project = projectViewModel;
                            break;
                        }
                    }
                    if (project != null)
                    {
                        // For free points the link ends at the point's own position, as a fresh
                        // RefPoint whose current and initial points are equal.
                        Link.Add(new DynamicLinkViewModel()
                        {
                            Id = obj.Sender.Id,
                            Source = obj.Sender.ScreenPos,
                            Dest = new RefPoint() {CurrentPoint = project.ProjectPoi.ScreenPos,InitPoint = project.ProjectPoi.ScreenPos}
                        });

                        OpenedSheet.Add(obj.Sender);
                    }

                }

                if (NetworkPoi != null)
                {
                    ProjectViewModel networkProject = null;
                    foreach (var projectViewModel in NetworkPoi)
                    {
                        if (projectViewModel.ProjectSheet == obj.Sender)
                        {
                            networkProject = projectViewModel;
                            break;
                        }
                    }
                    if (networkProject != null)
                    {
                        // Network links end 20 to the right of the point, so a point at (813, 470)
                        // links to (833, 470).
                        var newPos = new Point(networkProject.ProjectPoi.ScreenPos.X + 20, networkProject.ProjectPoi.ScreenPos.Y);
                        Link.Add(new DynamicLinkViewModel()
                        {
                            Id = obj.Sender.Id,
                            Source = obj.Sender.ScreenPos,
                            Dest = new RefPoint() { CurrentPoint = newPos, InitPoint = newPos }
                        });

                        OpenedSheet.Add(obj.Sender);
                    }
                }
            }

            else
            {
                // Remove returns false without throwing when the sheet was never added, for
                // example a zone sheet opened while its zone was not Open.
                OpenedSheet.Remove(obj.Sender);
                DynamicLinkViewModel dyn = null;
                // Links are matched by the sheet's Id, not by reference.
                foreach (var link in Link)
                {
                    if (link.Id == obj.Sender.Id)
                    {
                        dyn = link;
                        break;
                    }
                }
                if (dyn != null)
                {
                    // The endpoints are cleared before removal, so the removed link no longer
                    // refers to the sheet's or the target's position.
                    dyn.Dest = null;
                    dyn.Source = null;
                    Link.Remove(dyn);
                }
            }
        }
        /// <summary>
        /// Records a zone as open. Touching a zone that is already open changes nothing. When two
        /// zones are already open, the oldest is reset after a short delay, and the new zone is
        /// stacked one level above it. For example, with the open list [2, 5], opening zone 7
        /// schedules zone 2 for reset and gives zone 7 the ZIndex of zone 2 plus one. The list
        /// becomes [2, 5, 7], and zone 2 leaves it only when OnAreaClose handles its reset.
        /// </summary>
        private void OnAreaOpen(object sender, EventArgs e)
        {
            // Senders that are not zones are ignored.
            var projectArea = sender as ProjectAreaViewModel;
            if (projectArea == null)
            {
                return;
            }
            foreach (var i in _openedAreaId)
            {
                if (projectArea.Id == i)
                {
                    return;
                }
            }
            // Count > 1 means two or more zones are open, so this opening would make a third.
            if (_openedAreaId.Count > 1)
            {
                ProjectAreaViewModel projectarea = null;
                // Finds the zone holding the oldest open id. First, further down, throws
                // InvalidOperationException if no zone has that id, so every id in the list must
                // come from a zone in ProjectAreaCollection.
                foreach (ProjectAreaViewModel areaViewModel in ProjectAreaCollection)
                {
                    if (areaViewModel.Id == _openedAreaId[0])
                    {
                        projectarea = areaViewModel;
                        break;
                    }
                   
                }

                if (projectarea != null)
                {
                    // Task.Delay continues on a thread-pool thread, so Reset is sent back to the
                    // UI thread through the dispatcher, about 100 ms later.
                    Task.Delay(100).ContinueWith(param => Application.Current.Dispatcher.InvokeAsync(() => projectarea.Reset()));
                }

            }
            // With no zone open, the new zone keeps its own ZIndex.
            if (_openedAreaId.Count > 0)
            {
                // Finds the oldest open zone by its id, which is not its position among the dummy
                // zones. The new zone is placed one level above the oldest open zone, not above
                // the newest.
                projectArea.ZIndex = ProjectAreaCollection.First(a => a.Id == _openedAreaId[0]).ZIndex+1;
            }
            // Appended last, so index 0 stays the oldest open zone.
            _openedAreaId.Add(projectArea.Id);
        }

        /// <summary>
        /// Drops a zone from the open list when it resets. Non-zone senders are ignored, as is any
        /// reset while no zone is open.
        /// </summary>
        private void OnAreaClose(object sender, EventArgs e)
        {
            var projectArea = sender as ProjectAreaViewModel;
            if (projectArea == null || _openedAreaId.Count < 1)
            {
                return;
            }
            // No zone has id -1, so a zone that was not open removes nothing.
            int val = -1;

            foreach (var i in _openedAreaId)
            {
                if (projectArea.Id == i)
                {
                    val = i;
                    break;
                }
            }
            // List.Remove drops only the first match and returns false when there is none.
            _openedAreaId.Remove(val);
        }

        /// <summary>
        /// Runs when the slider date changes. A point is visible when its year is at or before the
        /// slider date: at 2014, a line dated 2014 shows and one dated 2030 hides. A hidden point
        /// whose button is Pressed is closed, so no sheet stays open for a point that cannot be
        /// seen.
        /// </summary>
        private void NetworkSliderOnDateChanged(object sender, EventArgs eventArgs)
        {
            foreach (var poi in NetworkPoi)
            {
                poi.ProjectPoi.Visible = poi.ProjectData.DateYear <= NetworkSlider.CurrentDate;
                if(!poi.ProjectPoi.Visible && poi.ProjectPoi.ButtonState == EButtonState.Pressed)
                {
                    poi.Close();
                }
            }
            // Only a slider button sender carries a map URI. Any other sender leaves NetworkMap as
            // it was.
            var slider = sender as SliderBtnViewModel;
            {
                if (slider != null)
                {
                    NetworkMap = slider.Uri;
                }
            }
        }

        /// <summary>
        /// Brings the view state in line with the mode buttons after any mode button is touched. It
        /// reads button states rather than which button was touched, except in the Anru steps.
        /// </summary>
        private void OnModeTouch(object sender, EventArgs e)
        {
            OinVisible = ModesViewModel.OinBtn.ButtonState == EButtonState.Pressed;
            // Acts only when the Plan button's state differs from the current network flag, so
            // touching another mode does not re-run the zone filtering.
            if (NetworkVisible != (ModesViewModel.PlanBtn.ButtonState == EButtonState.Pressed))
            {
                NetworkVisible = (ModesViewModel.PlanBtn.ButtonState == EButtonState.Pressed);
              if(NetworkVisible)
              {
                  // Entering plan view marks every zone Filtered and resets the zones still in
                  // Default state. Zones in other states are not reset.
                  foreach (ProjectAreaViewModel projectArea in ProjectAreaCollection)
                  {
                      projectArea.Filtered = true;
                      if (projectArea.ProjectAreaState == EProjectAreaState.Default)
                      {
                          projectArea.Reset();
                      }
                  }
              }
              else
              {
                  // Leaving plan view clears the flag on every zone, resets the zones in Filtered
                  // state, and closes every network point whose button is Pressed.
                  foreach (ProjectAreaViewModel projectArea in ProjectAreaCollection)
                  {
                      projectArea.Filtered = false;
                      if (projectArea.ProjectAreaState == EProjectAreaState.Filtered)
                      {
                          projectArea.Reset();
                      }
                  }
                  foreach (var poi in NetworkPoi)
                  {
                      if(poi.ProjectPoi.ButtonState == EButtonState.Pressed)
                      {
                          poi.Close();
                      }
                  }
              }
            }

            // AnruVisible still holds its old value here, so free points are closed only when Anru
            // mode was on and a different button was touched.
            if (!Equals(sender, ModesViewModel.AnruBtn) && AnruVisible)
            {
                // Walks from the end by index, so the loop still reaches every item if Close
                // removes its own entry from FreePoi.
                for (int i = FreePoi.Count - 1; i >= 0; i--)
                {
                    FreePoi[i].Close();
                }
            }
            // Updated only after the check above, which needs the previous value.
            AnruVisible = ModesViewModel.AnruBtn.ButtonState == EButtonState.Pressed;
            // Turning Anru on opens the first zone flagged IsAnru, in collection order, unless its
            // id is already in the open list. If no zone is flagged, nothing opens.
            if (Equals(sender, ModesViewModel.AnruBtn) && AnruVisible)
            {
                ProjectAreaViewModel projectArea = null;
                foreach (ProjectAreaViewModel projectAreaViewModel in ProjectAreaCollection)
                {
                    if (projectAreaViewModel.IsAnru)
                    {
                        projectArea = projectAreaViewModel;
                        break;
                    }
                }
                bool flag = true;
                foreach (int i in _openedAreaId)
                {

                    if (projectArea != null && projectArea.Id == i)
                    {
                        flag = false;
                        break;
                    }
                }
                if (projectArea != null)
                {
                    if (flag)
                    {
                        projectArea.TouchCommand.Execute(null);
                    }
                }

            }
        }

        /// <summary>
        /// Default switches to Pressed, and any other state switches back to Default.
        /// </summary>
        private void OnTouch()
        {
            ButtonState = ButtonState == EButtonState.Default ? EButtonState.Pressed : EButtonState.Default;
        }

        private void Test()
        {
            // Passing true lets GetTotalMemory wait for a full collection first, so the log shows
            // memory still in use.
            NLog.LogManager.GetCurrentClassLogger().Info("Current memory :" + GC.GetTotalMemory(true));
        }

        /// <summary>
        /// Bound to CloseCommand.
        /// </summary>
        private void Close()
        {
            // Ends the WPF application through Application.Current.
            Application.Current.Shutdown();
        }

    }
}
