/*
 * Drives one project sheet: it owns a ProjectModel, a SelectorViewModel that cycles the model's
 * images as a slideshow, and a zoom button view model. Initialize sizes the selector from the
 * image list and decides whether navigation shows. Open starts the slideshow and builds the
 * FlowDocument from the model's HTML info. Close undoes this and raises CloseEvent. Sheets share
 * stacking through the app-wide ZIndexEvent: the sheet being manipulated rises to ZIndex 10 and
 * every other sheet drops to 0.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using RallaTro.Core.Helpers;
using RallaTro.Model;
using RallaTro.Model.Event;
using RallaTro.ViewModel.UiElements.Button;
using RallaTro.ViewModel.UiElements.Selector;
using Microsoft.Practices.Prism.Commands;

namespace RallaTro.ViewModel
{
    public class ProjectSheetViewModel : BaseVisualViewModel
    {
        public event EventHandler CloseEvent;
        #region Private Properties

        private SelectorViewModel _selectorViewModel = new SelectorViewModel();
        private ZoomBtnViewModel _zoomBtnViewModel = new ZoomBtnViewModel();
        private Brush _borderColor;
        private bool _navigateButtonVisible;
        private FlowDocument _document;

        #endregion

        #region Public Properties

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
        /// <summary>
        /// While true, OnNavigate ignores every request; Close resets it to false.
        /// </summary>
        public bool Animating;
        public int Id;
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
            // Every sheet subscribes to the same aggregator, so each one receives the ZIndex
            // events of all sheets, its own included.
            App.EventAggregator.GetEvent<ZIndexEvent>().Subscribe(OnFocusChanged);
        }
        #endregion
        #region ViewModel Methods

        private void OnFocusChanged(ZIndexEventArgs obj)
        {
            // The sender also gets its own event; this check keeps it at 10 while the other sheets
            // drop to 0.
            if(obj.Sender is ProjectSheetViewModel && obj.Sender != this)
            {
                ZIndex = 0;
            }
        }

        /// <summary>
        /// Only the strings Previous and Next act; any other parameter does nothing. Going back
        /// from index 0 passes -1, which NavigateTo wraps to the last item.
        /// </summary>
        private void OnNavigate(object obj)
        {
            if (Animating)
            {
                return;
            }
            var command = obj as string;
            if (command == "Previous")
            {
                SelectorViewModel.NavigateTo(SelectorViewModel.CurrentIndex - 1);
            }
            if (command == "Next")
            {
                SelectorViewModel.NavigateTo(SelectorViewModel.CurrentIndex + 1);
            }
        }
        public void Close()
        {
            Document = null;

            SelectorViewModel.StopDiaporama();
            ScreenPos.CurrentPoint = ScreenPos.InitPoint;
            ZoomBtnViewModel.ButtonState = EButtonState.Default;
            Animating = false;

            // CloseEvent listeners run last, after the document, slideshow, screen position and
            // zoom button state have all been reset.
            if (CloseEvent != null)
            {
                CloseEvent(this, new EventArgs());
            }
        }
        private void OnZoomTouch()
        {
            if (ZoomBtnViewModel.ButtonState == EButtonState.Default)
            {
                SelectorViewModel.StartDiaporama();
            }
            else
            {
                SelectorViewModel.StopDiaporama();
            }
        }

        public void InitSelector()
        {
            // Eight seconds per slide, since the four-argument TimeSpan is days, hours, minutes,
            // seconds; it must be set before Initialize, which reads it when it creates the timer.
            SelectorViewModel.Interval = new TimeSpan(0,0,0,8);
            SelectorViewModel.AttachTo(Model.ImageList);
            SelectorViewModel.Initialize();
        }
        public void Open()
        {
            SelectorViewModel.Refresh();
            SelectorViewModel.StartDiaporama();
            // Model.Info is HTML: it is converted to XAML text, wrapped in a stream and parsed
            // into the FlowDocument that replaces the empty one set in Initialize.
            using (Stream stream = StringToStream.GenerateStreamFromString(HtmlToXamlConverter.ConvertHtmlToXaml(this.Model.Info,true)))
            {
                Document = (FlowDocument)XamlReader.Load(stream);
                Document.FontSize = 13D;
                Document.FontFamily = new FontFamily("/RallaTro.Core;Component/Font/#DINPro");
            }
        }

        public void OnManipulationStarting()
        {
            ZIndex = 10;
            App.EventAggregator.GetEvent<ZIndexEvent>().Publish(new ZIndexEventArgs
            {
                Sender = this
            });
        }
        #endregion
        #region Public Methods
        public void Initialize() {
            // InitSelector runs before the duplication below, so the selector's slot count is the
            // image count as it was on entry.
            InitSelector();

            Document = new FlowDocument();    
            

            // A two-image list is padded to four by repeating both in order, e.g. [A, B] becomes
            // [A, B, A, B].
            if (Model.ImageList.Count == 2)
            {
                Model.ImageList.Add(Model.ImageList[0]);
                Model.ImageList.Add(Model.ImageList[1]);
            }

            NavigateButtonVisible = Model.ImageList.Count > 1;
        }
        #endregion

    }
}
