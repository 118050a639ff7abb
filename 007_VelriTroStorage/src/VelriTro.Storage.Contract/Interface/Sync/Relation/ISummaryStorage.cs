/*
 * Exposes one read that returns a SummarySync version summary.
 */
using VelriTro.Storage.Contract.Model.Sync.Version;

namespace VelriTro.Storage.Contract.Interface.Sync.Relation
{
	public interface ISummaryStorage
	{
		#region Public - Methods

		SummarySync GetVersionSummary();

		#endregion
	}
}
