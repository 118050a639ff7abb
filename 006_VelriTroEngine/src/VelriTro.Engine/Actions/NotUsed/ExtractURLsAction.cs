/*
 * Parses a page's HTML source and collects the links found in it into the monitor's result.
 * Execute builds a link extractor whose base address is the page URL and hands the source text and
 * extractor to an HTML parser. A callback reporting the monitor's running state goes with them.
 * The extractor gets the MIME type map from the first registered MIME service, or null when none
 * is registered. Initialise and Abandon do nothing, so all work and state live inside one Execute
 * call.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

namespace VelriTro.Engine.Actions.NotUsed
{
	public class ExtractURLsParams
	{
		public string PageURL { get; set; }

		public string SourceText { get; set; }
	}

	public class ExtractURLsResult
	{
		public string PageURL { get; set; }

		public LinkCollection Links { get; set; }

		public WelmeLio.Core.Collections.TreeNamed.TreeRoot<LinkCollection> LinkTree { get; set; }
	}

	public class ExtractURLsAction : IAsynAction<ExtractURLsParams, ExtractURLsResult>
	{
		public void Initialise(Monitor<ExtractURLsParams, ExtractURLsResult> monitor)
		{
		}

		public void Execute(Monitor<ExtractURLsParams, ExtractURLsResult> monitor)
		{
			HTMLParser parser = new HTMLParser();
			ResourceExtractorLink processor;
			MIMETypeFileMap mimeTypes = null;
			// FindFirst can return null here; mimeTypes then stays null and goes into the
			// extractor as is.
			IAppMIMEService mimeService = ZoneApplication.Current.Services.FindFirst<IAppMIMEService>();
			if (mimeService != null)
			{
				mimeTypes = mimeService.MimeTypes;
			}

			monitor.SetMessageTemplate("Processing");

			processor = new ResourceExtractorLink(mimeTypes, URLHelper.FilterSpecialLink);
			processor.BaseAddress = monitor.Parameter.PageURL;

			// The parser receives a callback that reads monitor.Running at call time, not a value
			// captured once.
			parser.ProcessSource(monitor.Parameter.SourceText, processor, () => monitor.Running);

			// The links are read from the extractor after ProcessSource returns, so they hold
			// whatever it gathered during that parse.
			monitor.Result = new ExtractURLsResult
			{
				PageURL = monitor.Parameter.PageURL,
				Links = processor.Links,
			};

			monitor.SetMessageTemplate("Processed");
		}

		public void Abandon()
		{
		}
	}
}
