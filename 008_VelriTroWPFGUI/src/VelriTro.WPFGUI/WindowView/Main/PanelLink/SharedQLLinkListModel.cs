/*
 * Gives the quick-links panel the same SharedLinkListModel behaviour, with the folder name "Quick
 * Links" and the panel type ConstructQL.
 */
using WelmeLio.Core.Architecture.ZoneManager;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
	public class SharedQLLinkListModel : SharedLinkListModel
	{
		public SharedQLLinkListModel(ZoneArea zoneAreaParent)
			: base(zoneAreaParent)
		{
		}

		#region Bindings

		/// <summary>
		/// These overrides only call the base.
		/// </summary>
		protected override void DisposeObject()
		{
			base.DisposeObject();
		}

		protected override void OnDocumentChanging()
		{
			base.OnDocumentChanging();
		}

		protected override void OnDocumentChanged()
		{
			base.OnDocumentChanged();
		}

		/// <summary>
		/// This name and PanelType are the only values that differ from the landing-zone model.
		/// </summary>
		protected override string ConstructFolderName
		{
			get { return ("Quick Links"); }
		}

		#endregion

		#region Implementation

		public override LinkPanelType PanelType
		{
			get { return (LinkPanelType.ConstructQL); }
		}

		#endregion
	}
}
