/*
 * Builds a row or an arc of date buttons and keeps a single one pressed. Each Initialize method
 * replaces BtnCollection, creates one SliderBtnViewModel per date, hooks its TouchEvent to
 * OnTouch, and then executes the first button's command, so the first date is selected and
 * DateChanged fires at once. GoToClosestSuperiorDate also selects through that same command path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Veldedor.Data.Helper;
using Veldedor.Model;

namespace Veldedor.ViewModel.UiElements.Slider
{
    public class DateSliderViewModel : BaseViewModel
    {
        private bool _visible;

        public ObservableCollection<SliderBtnViewModel> BtnCollection { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                OnPropertyChanged("Visible");
            }
        }

        public int CurrentDate;


        public void InitializeCircle(List<Data.Domain.TimelineDB> dateList)
        {
            BtnCollection = new ObservableCollection<SliderBtnViewModel>();

            // An empty list leaves an empty collection, no selection, and Visible unchanged.
            if (dateList.Count == 0) return;

            for (int index = 0; index < dateList.Count; index++)
            {
                // Spreads the buttons evenly over 0 to 247 and lifts each onto a circle of radius
                // 230 centred at 170. Because x stays below 247, the square root's argument is
                // always positive. Example with one date: x = 123, y = √(52900 − 2209) ≈ 225.15,
                // minus 148 ≈ 77.15, and x becomes 129.
                int x = (index + 1) * 247 / (dateList.Count + 1);
                double y = Math.Sqrt(Math.Pow(230, 2) - Math.Pow(x - 170, 2));
                y += 260-408;
                x += 6;

                // The spread value goes to Y and the arc value to X, so the buttons advance along
                // Y.
                var newBtn = new SliderBtnViewModel
                {
                    Date = dateList[index].Year,
                    Uri = ImageManager.GetImagePath(dateList[index].ImageId),
                    Y = x,
                    X = y
                };
                newBtn.TouchEvent += OnTouch;

                BtnCollection.Add(newBtn);
            }

            BtnCollection[0].TouchCommand.Execute(null);
            // The slider is shown only when there is more than one date to choose from.
            Visible = (BtnCollection.Count > 1);
      
        }



        /// <summary>
        /// uriList supplies one image URI per date and must be at least as long as dateList. Example
        /// with two dates: 66 and 133 after integer division, then 44 and 111.
        /// </summary>
        public void InitializeStraight(List<int> dateList,List<string> uriList)
        {
            BtnCollection = new ObservableCollection<SliderBtnViewModel>();

            if (dateList.Count == 0) return;

            for (int index = 0; index < dateList.Count; index++)
            {
                double x = (index + 1) * 200/(dateList.Count + 1);
                x -= 16+6;

                var newBtn = new SliderBtnViewModel
                {
                    Date = dateList[index],
                    Uri = uriList[index],
                    Y = -25,
                    X = x
                };
                newBtn.TouchEvent += OnTouch;

                BtnCollection.Add(newBtn);
            }

            BtnCollection[0].TouchCommand.Execute(null);
        }

        public void OnTouch(object sender, EventArgs e)
        {
            // sender must be a SliderBtnViewModel, because the cast throws for anything else. The
            // touched button is pressed, all others are reset to Default, and DateChanged receives
            // the button as sender.
            var btn = (SliderBtnViewModel) sender;
            btn.ButtonState = EButtonState.Pressed;

            foreach (var vm in BtnCollection )
            {
                if (vm != btn && vm.ButtonState != EButtonState.Default)
                    vm.ButtonState = EButtonState.Default;
            }

            CurrentDate = btn.Date;

            if (DateChanged != null)
                DateChanged(btn, new EventArgs());
        }

        public event EventHandler DateChanged;

        public void InitializeCircle(List<int> dateList)
        {
            BtnCollection = new ObservableCollection<SliderBtnViewModel>();

            if (dateList.Count == 0) return;

            for (int index = 0; index < dateList.Count; index++)
            {
                int x = (index + 1) * 247 / (dateList.Count + 1);
                double y = Math.Sqrt(Math.Pow(230, 2) - Math.Pow(x - 170, 2));
                y += 260 - 408;
                x += 6;

                // Same layout as the TimelineDB overload, but every button shares one fixed image
                // URI, and Visible is not updated.
                var newBtn = new SliderBtnViewModel
                {
                    Date = dateList[index],
                    Uri =
                         @"pack://siteoforigin:,,,/Ressources/miniMapRouget.jpg",
                    Y = x,
                    X = y
                };
                newBtn.TouchEvent += OnTouch;

                BtnCollection.Add(newBtn);
            }

            BtnCollection[0].TouchCommand.Execute(null);
        }

        public void GoToClosestSuperiorDate(int dateYear)
        {
            SliderBtnViewModel btn = null;
            // Picks the first button in collection order whose Date is at or after dateYear, which
            // is the closest later date only if the dates ascend. Example: with 1990, 2000 and
            // 2010, an input of 1995 selects 2000; with 2015 nothing matches and nothing happens.
            foreach (var vm in BtnCollection)
            {
                if (dateYear <= vm.Date)
                {
                    btn = vm;
                    break;
                }
            }
            if (btn!=null)
                btn.TouchCommand.Execute(null);

        }
    }
}
