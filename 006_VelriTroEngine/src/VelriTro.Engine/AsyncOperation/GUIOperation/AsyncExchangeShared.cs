/*
 * Starts CSV and extract import jobs on the shared Background.Messenger, not on a processor owned
 * by a document, and no document or storage goes into the params. Each method packs its inputs
 * into a params object and returns the tracker from Start, passing the completion callback
 * through.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Architecture;
using WelmeLio.Core.IO;

using VelriTro.Engine.Actions.Exchange.Import.General;
using VelriTro.Engine.ExchangeEdit.Configuration;

namespace VelriTro.Engine.AsyncOperation.GUIOperation
{
    public static class AsyncExchangeShared
	{
		//===============================================================================================================================
		//
		public static WelmeLio.Core.Architecture.Interface.ITracker<ImportCSVResult> StartImportCSV(string[] sourcePaths, string sourceText, ConfigurationCSV configuration, Dictionary<string, int[]> sourceMappings, Action<WelmeLio.Core.Architecture.Interface.ITracker<ImportCSVResult>> actComplete)
		{
			// Empty text becomes null so the action sees a single no-text value; sourcePaths,
			// configuration and sourceMappings are passed by reference, not copied.
			ImportCSVParams objParams = new ImportCSVParams()
									{
										SourcePaths		= sourcePaths,
										SourceText		= (string.IsNullOrEmpty(sourceText) ? null : sourceText),
										Configuration	= configuration,
										SourceMappings	= sourceMappings
									};

			return Background.Messenger.Start<ImportCSVAction, ImportCSVParams, ImportCSVResult>(objParams, actComplete);
		}

		//===============================================================================================================================
		//
		public static WelmeLio.Core.Architecture.Interface.ITracker<ImportExtractResult> StartImportExtract(string[] sourcePaths, string strSourceText, Engine.Exchange.ImportSource importSource, Action<WelmeLio.Core.Architecture.Interface.ITracker<ImportExtractResult>> actComplete)
		{
			// The same empty-to-null rule applies to the source text as in StartImportCSV.
			ImportExtractParams objParams = new ImportExtractParams()
									{
										ImportSource	= importSource,
										SourcePaths		= sourcePaths,
										SourceText		= (string.IsNullOrEmpty(strSourceText) ? null : strSourceText),
									};

			return Background.Messenger.Start<ImportExtractAction, ImportExtractParams, ImportExtractResult>(objParams, actComplete);
		}
	}
}
