/*
 * Shows a project area tile whose view model raises a touch event to open it and a reset event to
 * close it. On touch, the tile stops taking hits and adds an invisible OpenedProjectArea to
 * MainLayout. After a 300 ms wait it runs that panel's OnOpen on a task, then on the UI thread
 * slides the tile back inside App.MainContainer if it overflows, fades the panel in and binds it
 * to the view model. Reset reverses this: it fades out and removes the panel, animates the
 * translation back to zero and re-enables hit testing. Both paths compute
 * ViewModel.ScreenPos.CurrentPoint from _mTranslation, the same transform that RenderTransform
 * displays.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using NLog;
using Veldedor.Core.Helpers;
using Veldedor.View.UiElements;
using Veldedor.View.UiElements.Button;
using Veldedor.ViewModel;
using Veldedor.ViewModel.UiElements;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using UserControl = System.Windows.Controls.UserControl;
// ReSharper disable RedundantNameQualifier
// ReSharper disable FieldCanBeMadeReadOnly.Local
// ReSharper disable PossibleUnintendedReferenceComparison
// ReSharper disable UnusedParameter.Local
// ReSharper disable LocalizableElement

namespace Veldedor.View
{
	public partial class ProjectArea
	{
        //DataContext pour l'affichage cote BigZone
		public ProjectAreaViewModel ViewModel
		{
			get
			{
				// Yields null when DataContext is unset or holds another type, which is why
				// OnUnloaded tests it before calling Release.
				return DataContext as ProjectAreaViewModel;
			}
		}

        //Variables pour positionnement de l'element dans le but d'eviter le chevauchement dans la BigZone
        private readonly TranslateTransform _translate    = new TranslateTransform();
        private readonly ScaleTransform     _scale     = new ScaleTransform();
        private readonly TransformGroup     _transformGroup = new TransformGroup();
        /// <summary>
        /// _mTranslation is the only child of the RenderTransform group built in the constructor,
        /// so it is the element's actual on-screen offset and the index [0] used in
        /// AnimateTranslation's property paths.
        /// </summary>
        private readonly TranslateTransform _mTranslation  = new TranslateTransform();

		public ProjectArea ()
		{
            InitializeComponent();

            // TranslateTransform et ScaleTransform est sauvegardé dans TransformGroup pour x et y
            _transformGroup.Children.Add(_translate);
            _transformGroup.Children.Add(_scale);

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            // Inialisations
            var transforms = new TransformGroup();
            transforms.Children.Add(_mTranslation);
            // RenderTransform gets its own group holding only _mTranslation; the child order
            // matters because AnimateTranslation addresses Children[0].
            RenderTransform = transforms;

            // Centers the transform origin, which affects any scale or rotation about the tile but
            // not the translation.
            RenderTransformOrigin = new Point(0.5, 0.5);
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // In design mode the handlers are not attached, so the designer never dereferences
            // ViewModel.
            if (DesignerProperties.GetIsInDesignMode (this))
                return;

            // Loaded can fire again after the control is reloaded; OnUnloaded releases these
            // handlers, so each load holds one subscription of each.
            ViewModel.ResetEvent += Reset;
            ViewModel.TouchEvent += OnOpen;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Release dereferences ViewModel, so it is skipped when DataContext no longer holds a
            // ProjectAreaViewModel.
            if (ViewModel != null) Release();
        }

        private void OnOpen(object sender, EventArgs e)
        {
            // Hit testing stays off while the area is open so further touches on the zone or title
            // do not reach it; Reset turns both back on.
            HitTestZone.IsHitTestVisible = false;
            HitTestTitle.IsHitTestVisible = false;

            // The panel starts fully transparent and is faded in only after its OnOpen has run and
            // the tile has been repositioned.
            var pa = new OpenedProjectArea
                {
                    Opacity = 0
                };

            // Ajout de sheets au dessus du projetArea
            Application.Current.Dispatcher.Invoke(() => MainLayout.Children.Add(pa));

            // After a 300 ms delay, pa.OnOpen runs on a thread-pool task; once it finishes, the
            // continuation posts the repositioning and fade to this control's dispatcher, where
            // transforms and animations must be touched.
            Task.Delay(300).ContinueWith(a =>
                {
                    var currentAction = new Task(() => pa.OnOpen(null, null));
                    currentAction.ContinueWith(l => Dispatcher.InvokeAsync(() =>
                        {
                            Vector currentOverlap;
                            // The helper reports how far this control lies past App.MainContainer;
                            // the tile is moved back only when it does.
                            if (Ui.ElementPastBoundaryNoTolerance(this, App.MainContainer, out currentOverlap))
                            {
                                //On sauvegarder la translation courant
                                var baseTranslate = new TranslateTransform
                                {
                                    X = _mTranslation.X,
                                    Y = _mTranslation.Y
                                };

                                //Soustraction des translations pour éviter que la projectArea soit en dehor de la fenêtre principal
                                _mTranslation.X -= currentOverlap.X;
                                // Example: a translation of (0, 0) and an overlap of (40, -10)
                                // give (-40, 10); the baseTranslate copy keeps the old values so
                                // AnimateTranslation can slide from them to the new ones.
                                _mTranslation.Y -= currentOverlap.Y;

                                //Animation de la nouvelle translation que on vient d'affecter
                                AnimateTranslation(baseTranslate, _mTranslation, 0.3, new QuarticEase { EasingMode = EasingMode.EaseInOut});

                                //Calcul du nouveau point central
                                ViewModel.ScreenPos.CurrentPoint = new Point(ViewModel.ScreenPos.InitPoint.X + _mTranslation.X + 408.0 + 250.0,
                                                        ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y + 250.0);
                            }

                            //Animation pour l'apparition des sheets
                            AnimateOpacity(pa, 0, 1, 0.2, new QuarticEase { EasingMode = EasingMode.EaseInOut}, new TimeSpan(0,0,0,0,200));

                            //Recupérer les sheets en detaillé dans le ViewModel
                            pa.BindToViewModel(ViewModel);
                    })
                    );

                    // The task is created cold and started only here, after its continuation has
                    // been attached.
                    currentAction.Start();
            });
        }

        //Reset de la projectArea
        public void Reset(object sender, EventArgs eventArgs)
		{
			Width = 0;
			Height = 0;

			// Copies the current offset before it is zeroed, so the animation below can start from
			// where the tile was.
			var translateBack = new TranslateTransform
				{
					X = _mTranslation.X,
					Y = _mTranslation.Y
				};

            // Zeroing the base values first means the CurrentPoint computed below uses the rest
            // position, not the animated one.
            _mTranslation.X = _mTranslation.Y = 0;

			// The closing fade is attempted only when Reset runs on the control's UI thread; from
			// another thread this block is skipped.
			if (Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke (() =>
				{
                    OpenedProjectArea pa = null;
                    // Only the first OpenedProjectArea in MainLayout is closed, while OnOpen adds
                    // a new one each time TouchEvent fires.
                    foreach (var cc in MainLayout.Children)
                    {
                        var op = cc as OpenedProjectArea;

                        if (op != null)
                        {
                            pa = op;
                            break;
                        }
                    }

                    // The panel is removed from MainLayout in the fade's completion callback, so
                    // it stays in the tree for the whole 0.2 s fade.
                    if (pa != null)
                    {
                        //Animation pour la fermeture des sheets, retirees a la fin du fondu
                        AnimateOpacity(pa, 1, 0, 0.2, new QuarticEase { EasingMode = EasingMode.EaseInOut}, default(TimeSpan), () => MainLayout.Children.Remove(pa));
                    }
		        });
			}

            // Animates RenderTransform's first child from the saved offset to (0, 0) over one
            // second.
            AnimateTranslation (translateBack, _mTranslation, 1, new QuarticEase { EasingMode = EasingMode.EaseInOut});
            // _translate and _scale, the pair kept in _transformGroup, go back to identity.
            _translate.X = _translate.Y = 0;
            _scale.ScaleX = _scale.ScaleY = 1;
			// With _mTranslation now zero, this is InitPoint plus (658, 250), so InitPoint (100,
			// 50) gives (758, 300); OnOpen uses the same formula with the adjusted translation,
			// where (-40, 10) would give (718, 310).
			ViewModel.ScreenPos.CurrentPoint = new Point(ViewModel.ScreenPos.InitPoint.X + _mTranslation.X + 408.0 + 250.0,
                                                        ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y + 250.0);

			// Puts the tile back at the base Z order of its panel.
			Panel.SetZIndex(this, 0);

			HitTestZone.IsHitTestVisible = true;
			HitTestTitle.IsHitTestVisible = true;
		}                

        //Animation du changement d'opacité
        private void AnimateOpacity(FrameworkElement target, double from, double to, double duration, QuarticEase quarticEase, TimeSpan beginTime, Action completed = null)
        {
            // FillBehavior.HoldEnd keeps the final opacity while the storyboard is active; the
            // completion handler then removes the animation and writes the end value as the local
            // Opacity, so it stays after the storyboard is stopped.
            var changeOpac = new DoubleAnimation(from, to, TimeSpan.FromSeconds(duration), FillBehavior.HoldEnd)
            {
                EasingFunction = quarticEase,
                BeginTime = beginTime
            };

            //Animation du changement d'opacité
            var sb = new Storyboard();
            Storyboard.SetTarget(changeOpac, target);
            Storyboard.SetTargetProperty(changeOpac, new PropertyPath("(UIElement.Opacity)"));
            sb.Children.Add(changeOpac);

            // Completion work is posted to the dispatcher, and completed runs last, after the
            // final opacity is set; Reset relies on this to remove the panel only once it is
            // invisible.
            sb.Completed += delegate
            {
                Dispatcher.InvokeAsync(() =>
                {
                    if (sb.Children != null)
                    {
                        sb.Children.Remove(changeOpac);
                        sb.Stop();
                    }

                    sb = null;

                    target.Opacity = to;
                    completed?.Invoke();
                });
            };

            //Demarrage d'animation
            sb.Begin();
        }

        //Animation du translation
        private void AnimateTranslation(TranslateTransform from, TranslateTransform to, double duration, QuarticEase quarticEase)
        {
            // Both axes share the same duration and easing; the end values are read from 'to' now,
            // so later changes to that transform do not alter the targets.
            var translateBackX = new DoubleAnimation(from.X, to.X, TimeSpan.FromSeconds(duration), FillBehavior.HoldEnd);
            var translateBackY = new DoubleAnimation(from.Y, to.Y, TimeSpan.FromSeconds(duration), FillBehavior.HoldEnd);

            translateBackX.EasingFunction = translateBackY.EasingFunction = quarticEase;

            var sb = new Storyboard();
            Storyboard.SetTarget (translateBackX, this);
            // Children[0] is _mTranslation, so the animation drives that transform; 'from' and
            // 'to' only supply the start and end numbers.
            Storyboard.SetTargetProperty (translateBackX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.X)"));
            sb.Children.Add (translateBackX);  

            Storyboard.SetTarget (translateBackY, this);
            Storyboard.SetTargetProperty (translateBackY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.Y)"));
            sb.Children.Add (translateBackY);

            // On completion the animations are detached and the storyboard stopped; this hands the
            // property back to its base value, which callers set to the target position before
            // starting.
            sb.Completed += delegate
            {
                Dispatcher.InvokeAsync(() =>
                {
                    if (sb.Children != null)
                    {
                        sb.Children.Remove (translateBackX);
                        sb.Children.Remove (translateBackY);
                    }
                    
                    sb.Stop();
                    sb = null;
                });
            };

            //Demarrage d'animation
            sb.Begin();
        }
        
        //Desacheminement des events
        public void Release()
        {
			// The handlers are removed from whatever ViewModel returns now, so this must run while
			// DataContext still holds the view model OnLoaded subscribed to.
			ViewModel.ResetEvent -= Reset;
			ViewModel.TouchEvent -= OnOpen;
        }
    }
}
