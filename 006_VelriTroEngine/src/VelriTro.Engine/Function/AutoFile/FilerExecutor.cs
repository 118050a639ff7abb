/*
 * Builds an ordered list of rule processors from one or more AutoFiler sources and runs a link's
 * text through them. Rules that are disabled, cannot execute or yield no processor are left out.
 * The link-element masks of all kept processors are OR-ed together. ProcessLink wraps the link in
 * a ContextLink and passes its URL, title and description, then its parsed online content, to
 * ProcessLinkText. There, each processor whose selector accepts the element, the online state and
 * the text applies its filling to that shared ContextLink. The result says whether the context
 * updated any locations or holds changes.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Diagnostics.Logging;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.Engine.Function.AutoFile.RuleProcessors;
using VelriTro.Engine.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Extraction;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Function.AutoFile
   {
    public class FilerExecutor
        {
        #region Instance Variables
            /// <summary>
            /// Union of every kept processor's ElementAppliesTo, starting with no flags;
            /// ProcessLink tests it so that content is fetched and parsed only when at least one
            /// processor targets Content.
            /// </summary>
            private VelriTro.Engine.Function.AutoFile.Rules.Constants.LinkElement _linkElementAll;

            /// <summary>
            /// Order of addition is the order ProcessLinkText visits processors, and all of them
            /// act on the same ContextLink, so each one sees the tags and folders left by the ones
            /// before it.
            /// </summary>
            private readonly List<Processor_Base> _lstProcessors = new List<Processor_Base>();
        #endregion Instance Variables

        #region Constructors
            public FilerExecutor(AutoFiler autoFillerSource)
                {
                AddFiler(autoFillerSource);
                }

            /// <summary>
            /// Sources are added in enumeration order; each later source's processors are appended
            /// after the earlier ones, and their indexes continue from the current count.
            /// </summary>
            public FilerExecutor(IEnumerable<AutoFiler> enumAutoFillerSource)
                {
                foreach (AutoFiler afSource in enumAutoFillerSource)
                    AddFiler(afSource);
                }
        #endregion Constructors

        #region Properties
            public int Count { get { return _lstProcessors.Count; } }    

            public Processor_Base this[int intIndex] { get { return _lstProcessors[intIndex]; } }
        #endregion Properties

        #region Functions
            public bool IsEmpty()
                {
                return _lstProcessors.Count == 0;
                }

            /// <summary>
            /// Elements are matched in a fixed order: URL, Title, Description, then Content. Title
            /// and Description each offer the stored page value and the online page value; a
            /// missing page gives null, which IsTextMatch never matches.
            /// </summary>
            public bool ProcessLink(ContextLocation contextLocation, LinkEdit linkEdit)
                {
                ContextLink contextLink = new ContextLink(contextLocation, linkEdit);
                ProcessLinkText(contextLocation, contextLink, LinkElement.URL, linkEdit.FullPath);
                ProcessLinkText(contextLocation, contextLink, LinkElement.Title, linkEdit.Page?.Name, linkEdit.PageOnline?.Name);
                ProcessLinkText(contextLocation, contextLink, LinkElement.Description, linkEdit.Page?.Description, linkEdit.PageOnline?.Description);

                // Checking the combined mask skips the storage fetch and HTML parse entirely when
                // no processor looks at content.
                if ((_linkElementAll & LinkElement.Content) != 0)
                    {
                    WelmeLio.Core.WEB.Markup.HTML.Parsing.HTMLParser htmlParser = new WelmeLio.Core.WEB.Markup.HTML.Parsing.HTMLParser();

                    ////// Grab Content
                    OnlineContent content = contextLocation.LinkStorage.FetchContent(linkEdit, VelriTro.Storage.Contract.Constant.LinkContentType.Online);
                    // Missing content or empty HTML skips parsing; otherwise each text piece the
                    // extractor reports is matched as Content, so one page can trigger a processor
                    // many times.
                    if ((content != null) && (!string.IsNullOrEmpty(content.ContentHTML)))
                        htmlParser.ProcessSnippet(content.ContentHTML,
                            new ExtractorTextProcess(txtDisplay => ProcessLinkText(contextLocation, contextLink, LinkElement.Content, txtDisplay)));
                    }

                // UpdateLocations always runs; because of the short-circuit OR, HasChanges is only
                // consulted when UpdateLocations returns zero or less.
                return ((contextLink.UpdateLocations() > 0) || (contextLink.HasChanges()));
                }

            private void AddFiler(AutoFiler autoFillerSource)
                {
                // intProcessorIndex is the list count before this filer, and Index is that base
                // plus the rule's position, so skipped rules leave gaps. Example: with 3
                // processors already present and rule 1 of 3 disabled, the kept rules get indexes
                // 3 and 5.
                for (int ii = 0, intProcessorIndex = _lstProcessors.Count; ii < autoFillerSource.Rules.Count; ii++)
                    {
                    VelriTro.Engine.Function.AutoFile.Rules.Shared.Rule_Base rbSource = autoFillerSource.Rules[ii];
                    if (!rbSource.Enabled || !rbSource.CanExecute) continue;

                    Processor_Base procBase = rbSource.GetProcessor();
                    if (procBase == null) continue;

                    procBase.Index = intProcessorIndex + ii;
                    _lstProcessors.Add(procBase);
                    // Fold this processor's elements into the combined mask used by ProcessLink.
                    _linkElementAll |= procBase.LinkSelector.ElementAppliesTo;
                    }
                }
            
            /// <summary>
            /// Each candidate text is tested separately, so ApplyFilling runs once per matching
            /// text; if both the stored and the online title match, the processor applies twice for
            /// that element.
            /// </summary>
            private void ProcessLinkText(ContextLocation filerContext, ContextLink contextLink, LinkElement elementLinkText, params string[] strLinkText)
                {
                foreach (VelriTro.Engine.Function.AutoFile.RuleProcessors.Processor_Base procBase in _lstProcessors)
                    {
                    if (!procBase.LinkSelector.IsElementMatch(elementLinkText)) continue;

                    #region Link State match
                    // The state check passes if either the page's or the site's online status is
                    // accepted. When Link or its online data is null, the status is null, which
                    // only passes for a selector with no state set.
                    if ((!procBase.LinkSelector.IsStateMatch(contextLink.Link?.PageOnline?.OnlineStatus)) && (!procBase.LinkSelector.IsStateMatch(contextLink.Link?.SiteOnline?.OnlineStatus)))
                        continue;
                    #endregion Link State match

                    #region Link value match
                    foreach (string strText in strLinkText)
                        if (procBase.LinkSelector.IsTextMatch(strText, elementLinkText))
                            procBase.ApplyFilling(filerContext, contextLink);
                    #endregion Link value match
                    }
                }
        #endregion Functions
    }
 }
