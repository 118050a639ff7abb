// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace WelmeLio.Core.WPFGUI.Services
{
    /// <summary>
    /// The view manager on plain WPF: the window of a view model "N.XModel" is the Window "N.X" of the view model's
    /// assembly. The view model gets a zone inside its parent's zone (or the application's), is told when its window
    /// is activated and is disposed when it closes.
    /// </summary>
    public class ViewManagerService : IViewManagerService
    {
        private readonly List<Window> _views = new List<Window>();

        public bool? ShowViewInline<TModel>(object parent, Action<TModel> init)
            where TModel : class
        {
            Window owner = ParentView(parent) ?? _views.FirstOrDefault(v => v.IsActive);
            Window view = MakeView(parent, init);
            if (Application.Current?.MainWindow == view)
            {
                Application.Current.MainWindow = null;   // a dialog is never the main window (ShutdownMode may be OnMainWindowClose)
            }

            if (owner != null && owner.IsVisible)
            {
                view.Owner = owner;
            }

            return view.ShowDialog();
        }

        public TModel ShowView<TModel>(object parent, Action<TModel> init)
            where TModel : class
        {
            return ShowView(parent, true, init);
        }

        public TModel ShowView<TModel>(object parent, bool visible, Action<TModel> init)
            where TModel : class
        {
            Window view = MakeView(parent, init);
            if (visible)
            {
                view.Show();
            }

            return (TModel)view.DataContext;
        }

        public void ShowViewExisting<TModel>(TModel model)
            where TModel : class
        {
            Window view = ViewOf(model);
            if (view == null)
            {
                return;
            }

            view.Show();
            if (view.WindowState == WindowState.Minimized)
            {
                view.WindowState = WindowState.Normal;
            }

            view.Activate();
        }

        public TModel FindView<TModel>(Func<TModel, bool> match)
            where TModel : class
        {
            return IterateViewModels<TModel>().FirstOrDefault(match);
        }

        public TView FindModelsView<TView>(object model)
            where TView : class
        {
            return ViewOf(model) as TView;
        }

        public IEnumerable<TModel> IterateViewModels<TModel>()
            where TModel : class
        {
            return _views.Select(v => v.DataContext).OfType<TModel>().ToList();
        }

        private Window MakeView<TModel>(object parent, Action<TModel> init)
            where TModel : class
        {
            string strModel = typeof(TModel).FullName;
            Type viewType = strModel.EndsWith("Model", StringComparison.Ordinal)
                ? typeof(TModel).Assembly.GetType(strModel[..^"Model".Length])
                : null;
            if (viewType == null || !typeof(Window).IsAssignableFrom(viewType))
            {
                throw new InvalidOperationException("No window for the view model '" + strModel + "'.");
            }

            TModel model = Activator.CreateInstance<TModel>();
            if (model is BaseCoreViewModel coreModel)
            {
                coreModel.Zone = new ZoneArea((parent as BaseCoreViewModel)?.Zone ?? ZoneApplication.Current);
            }

            init?.Invoke(model);

            Window view = (Window)Activator.CreateInstance(viewType);
            view.DataContext = model;
            view.Activated += (sender, e) => (model as BaseWindowViewModel)?.ViewActivated();
            view.Closed += View_Closed;
            _views.Add(view);
            return view;
        }

        // After the view's own Closed handlers (they still read the view model): the view model goes.
        private void View_Closed(object sender, EventArgs e)
        {
            Window view = (Window)sender;
            view.Closed -= View_Closed;
            _views.Remove(view);
            ZoneApplication.Current.Mediator.Unregister(view);
            (view.DataContext as IDisposable)?.Dispose();
        }

        /// <summary>The window whose view model's zone holds the parent's zone (the parent's own window for a window's view model).</summary>
        private Window ParentView(object parent)
        {
            for (ZoneBase zone = (parent as BaseCoreViewModel)?.Zone; zone != null; zone = zone.Parent)
            {
                Window view = _views.FirstOrDefault(v => ReferenceEquals((v.DataContext as BaseCoreViewModel)?.Zone, zone));
                if (view != null)
                {
                    return view;
                }
            }

            return null;
        }

        private Window ViewOf(object model)
        {
            return _views.FirstOrDefault(v => ReferenceEquals(v.DataContext, model));
        }
    }
}
