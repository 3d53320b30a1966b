/*
 * Drives one project's detail sheet: an image slideshow through SelectorViewModel, the project's
 * HTML text rendered as a FlowDocument, previous/next navigation and a zoom button that starts or
 * stops the slideshow. Model must be filled before Initialize attaches its image list to the
 * selector. Open then refreshes the slideshow and builds the document, and Close clears it and
 * puts the sheet back at its initial point. Sheets share z-order with one another through
 * ZIndexEvent.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Veldedor.Core.Helpers;
using Veldedor.Model;
using Veldedor.Model.Event;
using Veldedor.Modules.Model;
using Veldedor.ViewModel.UiElements.Button;
using Veldedor.ViewModel.UiElements.Selector;
using Size = System.Windows.Size;
using System.Windows.Documents;
using System.IO;

namespace Veldedor.ViewModel
{
    public class ProjectSheetViewModel : BaseVisualViewModel
    {
        #region Members

        private Brush _borderColor;
        private SelectorViewModel _selectorViewModel = new SelectorViewModel();
        private ZoomBtnViewModel _zoomBtnViewModel = new ZoomBtnViewModel();
        private bool _navigateButtonVisible;
        /// <summary>
        /// While true, navigation requests are ignored. Close sets it back to false.
        /// </summary>
        public bool Animating;
        public int Id;
        private FlowDocument _document;
        #endregion

        #region Event

        public event EventHandler CloseEvent;
        #endregion

        #region Properties

        public bool NavigateButtonVisible
        {
            get { return _navigateButtonVisible; }
            set
            {
                _navigateButtonVisible = value;
                OnPropertyChanged("NavigateButtonVisible");
            }
        }
        public SelectorViewModel SelectorViewModel
        {
            get { return _selectorViewModel; }
            set
            {
                _selectorViewModel = value;
                OnPropertyChanged("SelectorViewModel");
            }
        }

        public ZoomBtnViewModel ZoomBtnViewModel
        {
            get { return _zoomBtnViewModel; }
            set
            {
                _zoomBtnViewModel = value;
                OnPropertyChanged("ZoomBtnViewModel");
            }
        }

        public ProjectModel Model { get; set; }

        public Brush BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                OnPropertyChanged("BorderColor");
            }
        }

        public ICommand NavigateCommand { get; set; }

        public FlowDocument Document
        {
            get { return _document; }
            set
            {
                _document = value;
                OnPropertyChanged("Document");
            }
        }

        #endregion

        #region Constructor

        public ProjectSheetViewModel()
        {
            Model = new ProjectModel();
            CloseCommand = new DelegateCommand(Close);
            TouchCommand = new DelegateCommand(OnZoomTouch);
            NavigateCommand = new DelegateCommand<object>(OnNavigate);

            App.EventAggregator.GetEvent<ZIndexEvent>().Subscribe(OnFocusChanged);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only events from other sheets lower this one to 0; events from project areas are
        /// ignored.
        /// </summary>
        private void OnFocusChanged(ZIndexEventArgs obj)
        {
            if (!(obj.Sender is ProjectSheetViewModel)) return;

            if(obj.Sender != this)
            {
                ZIndex = 0;
            }
        }


        /// <summary>
        /// The command parameter must be the string "Previous" or "Next"; any other value, or one
        /// that is not a string, does nothing.
        /// </summary>
        private void OnNavigate(object obj)
        {
            if (Animating) return;

            var action = obj as String; 
            if (action == "Previous")
            {
                SelectorViewModel.NavigateTo(SelectorViewModel.CurrentIndex - 1);
            }
            if (action == "Next")
            {
                SelectorViewModel.NavigateTo(SelectorViewModel.CurrentIndex + 1);
            }
        }
        /// <summary>
        /// The document is dropped and the slideshow stopped before CloseEvent is raised, so
        /// listeners see a sheet that is already back at InitPoint.
        /// </summary>
        public void Close()
        {
            Document = null;
            SelectorViewModel.StopDiaporama();
            ScreenPos.CurrentPoint = ScreenPos.InitPoint;
            ZoomBtnViewModel.ButtonState = EButtonState.Default;
            Animating = false;

            if (CloseEvent != null)
            {
                CloseEvent.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// The zoom button state decides the action: Default starts the slideshow, and any other
        /// state stops it.
        /// </summary>
        private void OnZoomTouch()
        {
            if (ZoomBtnViewModel.ButtonState == EButtonState.Default)
            {
                SelectorViewModel.StartDiaporama();
                return;
            }
            SelectorViewModel.StopDiaporama();
        }

        /// <summary>
        /// Slides advance every 8 seconds. The selector is attached to Model.ImageList, so Model
        /// must be set first.
        /// </summary>
        public void InitSelector()
        {
            SelectorViewModel.Interval = new TimeSpan(0, 0, 0, 8);
            SelectorViewModel.AttachTo(Model.ImageList);
            SelectorViewModel.Initialize();
        }

        public void Open()
        {
            SelectorViewModel.Refresh();
            SelectorViewModel.StartDiaporama();
            // Info is read as HTML, converted to XAML and parsed into a FlowDocument, and the
            // stream is disposed once loading ends. The DINPro font is loaded as a resource from
            // the Veldedor.Core assembly.
            using (Stream stream = StringToStream.GenerateStreamFromString(HtmlToXamlConverter.ConvertHtmlToXaml(Model.Info, true)))
            {
                Document = (FlowDocument)XamlReader.Load(stream);
                Document.FontSize = 13;
                Document.FontFamily = new FontFamily("/Veldedor.Core;Component/Font/#DINPro");
            }

        }
        public void OnManipulationStarting()
        {
            ZIndex = 10;
            App.EventAggregator.GetEvent<ZIndexEvent>().Publish(new ZIndexEventArgs { Sender = this });
        }

        #endregion

        #region Constructor

        public void Initialize()
        {
            InitSelector();

            Document = new FlowDocument();

            // A two-image list is extended to four by repeating both images in order, so A, B
            // becomes A, B, A, B. This runs after InitSelector has attached the list.
            if (Model.ImageList.Count == 2)
            {
                Model.ImageList.Add(Model.ImageList[0]);
                Model.ImageList.Add(Model.ImageList[1]);
            }
            // Navigation buttons show only when there is more than one image, so an empty or
            // single-image list hides them.
            NavigateButtonVisible = Model.ImageList.Count > 1;
        }
        #endregion
    }
}
