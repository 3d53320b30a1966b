/*
 * Holds the four mode buttons, each built with a label and an EMode value, and makes them act as
 * one group. The constructor hooks OnTouch to every button's TouchEvent. OnTouch resets all
 * buttons except the sender to Default, then raises this class's TouchEvent with the touched
 * button as sender.
 */
using System;
using System.Collections.Generic;
using Veldedor.Core.Model;
using Veldedor.ViewModel.UiElements.Button;

namespace Veldedor.ViewModel {
	public class ModesViewModel : BaseViewModel {

		public event EventHandler TouchEvent;

		#region VIEWMODEL

		public ModeBtnViewModel AnruBtn {
			get {
				return _anruBtn;
			}
			set {
				_anruBtn = value;
				OnPropertyChanged("AnruBtn");
			}
		}

		public ModeBtnViewModel OinBtn {
			get {
				return _oinBtn;
			}
			set {
				_oinBtn = value;
				OnPropertyChanged("OinBtn");
			}
		}

		public ModeBtnViewModel TrameBtn {
			get {
				return _trameBtn;
			}
			set {
				_trameBtn = value;
				OnPropertyChanged("TrameBtn");
			}
		}

		public ModeBtnViewModel PlanBtn {
			get {
				return _planBtn;
			}
			set {
				_planBtn = value;
				OnPropertyChanged("PlanBtn");
			}
		}

		#endregion

		#region ATTRIBUTS

		private ModeBtnViewModel _anruBtn = new ModeBtnViewModel() {
			Text = "ANRU",
			Mode = EMode.ANRU
		};

		private ModeBtnViewModel _oinBtn = new ModeBtnViewModel() {
			Text = "OIN",
			Mode = EMode.OIN
		};

		private ModeBtnViewModel _trameBtn = new ModeBtnViewModel() {
			Text = "TRAME VERTE & BLEUE",
			Mode = EMode.TRAMEVB
		};

		private ModeBtnViewModel _planBtn = new ModeBtnViewModel() {
			Text = "PLAN DU RESEAU",
			Mode = EMode.PLANRESEAU
		};

		#endregion

		#region METHODES

		public ModesViewModel() {
			// The same handler serves all four buttons, so the sender argument is what tells them
			// apart.
			this.PlanBtn.TouchEvent += this.OnTouch;
			this.TrameBtn.TouchEvent += this.OnTouch;
			this.OinBtn.TouchEvent += this.OnTouch;
			this.AnruBtn.TouchEvent += this.OnTouch;
		}

		private void OnTouch(object sender, EventArgs e) {
			List<ModeBtnViewModel> l = new List<ModeBtnViewModel>();
			l.Add(PlanBtn);
			l.Add(TrameBtn);
			l.Add(AnruBtn);
			l.Add(OinBtn);

			foreach (ModeBtnViewModel b in l) {
				// This is a reference comparison: touching TrameBtn resets PlanBtn, AnruBtn and
				// OinBtn, and leaves TrameBtn's own state untouched.
				if (b != sender) {
					b.ButtonState = Veldedor.Model.EButtonState.Default;
				}
			}

			// The event is raised only when it has subscribers, with fresh EventArgs instead of
			// the incoming e.
			if (TouchEvent != null) {
				TouchEvent.Invoke(sender, new EventArgs());
			}
		}

		#endregion
	}
}
