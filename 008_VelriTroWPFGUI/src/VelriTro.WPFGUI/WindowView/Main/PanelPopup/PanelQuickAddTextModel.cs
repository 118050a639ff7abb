/*
 * View model for the free-text quick-add popup. Text is the bound input; CommandAddText sends it
 * in an add-links message to every mediator recipient and then clears it. The command is enabled
 * only when the registered VelriTroDocument can be updated and the text is non-empty.
 */
using System.Security.AccessControl;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using VelriTro.Engine.Document;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.Interface;

namespace VelriTro.WPFGUI.WindowView.Main.PanelPopup
{
	public class PanelQuickAddTextModel : BaseComponentViewModel, IPopupPanel
	{
		#region Constructor(s)

		public PanelQuickAddTextModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
		{
		}

		#endregion

		protected override void DisposeObject()
		{
			base.DisposeObject();
		}

		#region Properties

		private string _strText;

		public string Text
		{
			get { return _strText; }
			set { SetAndNotify(ref _strText, value, () => Text); }
		}

		#endregion

		#region Commands

		private RelayCommand _cmdAddText;

		public RelayCommand CommandAddText
		{
			get
			{
				return _cmdAddText ?? (_cmdAddText = new RelayCommand(ActionAddText, ActionCanAddText));
			}
		}

		private void ActionAddText(object objParams)
		{
			Zone.Mediator.SendAll(this, new MsgAddLinksText { SourceText = _strText });

			// Clearing the text disables the command until new text is entered.
			Text = string.Empty;
		}

		private bool ActionCanAddText(object objParams)
		{
			// The document is looked up in the zone registry on every CanExecute query rather than
			// being stored in a field.
			return DocumentCapabilities.CanUpdate(Zone.Registery.Locate<VelriTroDocument>()) && !string.IsNullOrEmpty(_strText);
		}

		#endregion
	}
}
