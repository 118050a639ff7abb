/*
 * Narrows a page listing to one compiled location group by adding SQL WHERE fragments and their
 * parameter values to the base fetch. Folder and tag membership come first, then optional created,
 * last-click and published date ranges, online states and a rating range. Each fragment is added
 * to the shared sqlLines list, and its values go on the same dynParams object before the base adds
 * its own conditions.
 */
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.Database;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model;
using VelriTro.Storage.Contract.Model.Parameter;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Fetch
{
	public class LinkViewFetchGroup : LinkViewFetch
	{

		private readonly LocationGroupCompiled _locationGroup;

		internal LinkViewFetchGroup(IScopeConnection scopeConnection, ListFilterQP listFilter, LocationGroupCompiled locationGroup)
			: base(scopeConnection, listFilter)
		{
			_locationGroup = locationGroup;
		}

		public  LocationGroupCompiled LocationGroup
		{
			get { return _locationGroup; }
		}

		protected override void AddScopeJOINExpression(List<string> sqlLines, bool bNoTags)
		{
			base.AddScopeJOINExpression(sqlLines, bNoTags);			
		}

		/// <summary>
		/// Any folder or tag membership makes a page match. The later date, state and rating
		/// fragments each go in as separate entries.
		/// </summary>
		protected override void AddScopeWHEREExpression(List<string> sqlLines, dynamic dynParams, bool bNoTags)
		{
			List<string> groupClauses = new List<string>();

			if (_locationGroup.Folders != null && _locationGroup.Folders.Count > 0)
			{
				groupClauses.Add("(Page.ID IN (SELECT PageID FROM FolderPage WHERE FolderID IN @foldersGrp))");
				dynParams.foldersGrp = _locationGroup.Folders;
			}
			if (_locationGroup.Tags != null && _locationGroup.Tags.Count > 0)
			{
				groupClauses.Add("(Page.ID IN (SELECT PageID FROM TagPage WHERE TagID IN @tagsGrp))");
				dynParams.tagsGrp = _locationGroup.Tags;
			}
			// Both membership tests are joined by OR into a single entry, so a page in a listed
			// folder or with a listed tag qualifies.
			if (groupClauses.Count > 0)
			{
				sqlLines.Add(string.Join(" OR ", groupClauses));
			}
			else
			{
				// With no folders and no tags, this always-false condition makes the group match
				// no pages at all.
				sqlLines.Add("1 = 2");
			}

			// An end date without a start date adds no filter. With both, BETWEEN includes both
			// bounds.
			if (_locationGroup.CreateStart != null)
			{
				if (_locationGroup.CreateEnd != null)
				{
					sqlLines.Add("Page.DateCreated BETWEEN @dateCreateStart AND @dateCreateEnd");
					dynParams.dateCreateStart = _locationGroup.CreateStart;
					dynParams.dateCreateEnd = _locationGroup.CreateEnd;
				}
				else if (_locationGroup.CreateStart != null)
				{
					sqlLines.Add("Page.DateCreated >= @dateCreateStart");
					dynParams.dateCreateStart = _locationGroup.CreateStart;
				}
			}

			if (_locationGroup.LastClickStart != null)
			{
				if (_locationGroup.LastClickEnd != null)
				{
					sqlLines.Add("Page.DateLastClick BETWEEN @dateLastClickStart AND @dateLastClickEnd");
					dynParams.dateLastClickStart = _locationGroup.LastClickStart;
					dynParams.dateLastClickEnd = _locationGroup.LastClickEnd;
				}
				else if (_locationGroup.LastClickStart != null)
				{
					sqlLines.Add("Page.DateLastClick >= @dateLastClickStart");
					dynParams.dateLastClickStart = _locationGroup.LastClickStart;
				}
			}

			if (_locationGroup.PublishStart != null)
			{
				if (_locationGroup.PublishEnd != null)
				{
					sqlLines.Add("PageOnline.DatePublished BETWEEN @datePublishStart AND @datePublishEnd");
					dynParams.datePublishStart = _locationGroup.PublishStart;
					dynParams.datePublishEnd = _locationGroup.PublishEnd;
				}
				else if (_locationGroup.PublishStart != null)
				{
					sqlLines.Add("PageOnline.DatePublished >= @datePublishStart");
					dynParams.datePublishStart = _locationGroup.PublishStart;
				}
			}

			// A null or empty state list leaves online status unrestricted.
			if (_locationGroup.StatesMatch != null && _locationGroup.StatesMatch.Count > 0)
			{
				sqlLines.Add("PageOnline.OnlineStatus IN @onlineStateGrp");
				dynParams.onlineStateGrp = _locationGroup.StatesMatch;
			}

			// The filter is skipped only for the full 0 to 5 span. For example, min 2 and max 5
			// gives BETWEEN 2 AND 5. A page with no rating of its own is judged by its site's
			// rating.
			if (_locationGroup.RatingMin > 0 || _locationGroup.RatingMax < 5)
			{
				sqlLines.Add("(CASE WHEN Page.Rating IS NULL THEN Site.Rating ELSE Page.Rating END) BETWEEN @ratingMin AND @ratingMax");
				dynParams.ratingMin = _locationGroup.RatingMin;
				dynParams.ratingMax = _locationGroup.RatingMax;
			}

			// The cast is required because C# cannot dynamically dispatch a call made through
			// base.
			base.AddScopeWHEREExpression(sqlLines, (object)dynParams, bNoTags);
		}

	}

	/// <summary>
	/// Adds no conditions of its own and passes both hooks straight to the base fetch.
	/// </summary>
	public class LinkViewFetchConstruct : LinkViewFetch
	{
		internal LinkViewFetchConstruct(IScopeConnection scopeConnection, ListFilterQP listFilter)
			: base(scopeConnection, listFilter)
		{

		}

		protected override void AddScopeJOINExpression(List<string> sqlLines, bool bNoTags)
		{
			base.AddScopeJOINExpression(sqlLines, bNoTags);
		}

		protected override void AddScopeWHEREExpression(List<string> sqlLines, dynamic dynParams, bool bNoTags)
		{
			base.AddScopeWHEREExpression(sqlLines, (object)dynParams, bNoTags);
		}

	}
}
