/*
 * View model for choosing which cached files to recover. Assigning Parameters loads
 * ExistingHandles into a list of tick boxes and listens for changes to the ticks. Each change
 * rebuilds Parameters.SelectedHandles from the list, and Save is enabled only while at least one
 * handle is selected.
 */
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using WelmeLio.Core.Text.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Engine.Document.FileCache;
using VelriTro.Engine.Helper;
using VelriTro.WPFGUI.WindowView.FileRecover.Model;
using VelriTro.WPFGUI.WindowView.FileRecover.Params;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.FileRecover
{
	public class WindowFileRecoverModel : VelriTroWindowViewModel
	{
		private FileRecoverParams _fileRecoverParams;
		private readonly BindingFileViewList _fileViewList;

		public WindowFileRecoverModel()
			: base()
		{
			_fileViewList = new BindingFileViewList();
		}

		protected override void DisposeObject()
		{
			Parameters = null;

			base.DisposeObject();
			return;
		}

		public FileRecoverParams Parameters
		{
			get { return _fileRecoverParams; }
			set
			{
				if (!object.Equals(_fileRecoverParams, value))
				{
					// The handler is attached only while parameters are set, so it is detached
					// under the same condition before the list is cleared.
					if (_fileRecoverParams != null)
					{
						_fileViewList.CheckChanged -= _viewFiles_SelectionChanged;
					}
					_fileViewList.Clear();

					_fileRecoverParams = value;

					if (_fileRecoverParams != null)
					{
						_fileViewList.Load(_fileRecoverParams.ExistingHandles);
						// The handler is attached after Load, so loading does not run it;
						// SelectedHandles keeps the caller's value until a tick changes.
						_fileViewList.CheckChanged += _viewFiles_SelectionChanged;
					}

					RaisePropertyChanged(nameof(ViewFiles));
				}
			}
		}

		public BindingFileViewList ViewFiles
		{
			get { return _fileViewList; }
		}

		public bool? CompleteOperation(string parameter)
		{
			switch (parameter)
			{
				case "Save":
					{
						return true;
					}
				default:
					{
						return false;
					}
			}
		}

		public bool CanCompleteOperation(string parameter)
		{
			switch (parameter)
			{
				case "Save":
					// Null parameters or a null list make the comparison null > 0, which is false.
					return _fileRecoverParams?.SelectedHandles?.Count > 0;

				default:
				{
					return true;
				}
			}
		}

		private void _viewFiles_SelectionChanged
		(
			BoundItemCollection<LocalFileHandle, ItemCheck<LocalFileHandle>> sender,
			BoundCheckChangeEventArgs<LocalFileHandle> args
		)
		{
			if (_fileRecoverParams != null)
			{
				_fileRecoverParams.SelectedHandles
					= _fileViewList
						.Where((view) => view.IsChecked.GetValueOrDefault(false) && view.Model.CacheFileGood)
						.Select((view) => view.Model)
						.ToList();
			}
		}
	}
}
