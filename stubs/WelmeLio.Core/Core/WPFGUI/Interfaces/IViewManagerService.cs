// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WPFGUI.Interfaces
{
    /// <summary>
    /// Makes and finds the application's windows by their view models. A window made for a parent (a view model) gets
    /// a zone inside the parent's zone; init runs on the new view model before its window shows.
    /// </summary>
    public interface IViewManagerService
    {
        /// <summary>Shows a new TModel's window as a dialog; its dialog result.</summary>
        bool? ShowViewInline<TModel>(object parent, Action<TModel> init)
            where TModel : class;

        /// <summary>Makes a new TModel's window and shows it (not as a dialog); the view model.</summary>
        TModel ShowView<TModel>(object parent, Action<TModel> init)
            where TModel : class;

        /// <summary>As ShowView; the window is left hidden when visible is false.</summary>
        TModel ShowView<TModel>(object parent, bool visible, Action<TModel> init)
            where TModel : class;

        /// <summary>Shows (and brings forward) the window of a view model already made.</summary>
        void ShowViewExisting<TModel>(TModel model)
            where TModel : class;

        /// <summary>The first open TModel that matches; null when none does.</summary>
        TModel FindView<TModel>(Func<TModel, bool> match)
            where TModel : class;

        /// <summary>The open window (a TView) whose view model is model; null when there is none.</summary>
        TView FindModelsView<TView>(object model)
            where TView : class;

        /// <summary>The view models of the open windows that are TModels.</summary>
        IEnumerable<TModel> IterateViewModels<TModel>()
            where TModel : class;
    }
}
