/*
 * Opens context help for a help id and records in usage logging which help file and topic were
 * shown. With no id, ShowHelp takes the first view in the active view stack whose view model
 * provides a help id, and falls back to the default id. CreateHelpUrl resolves the default help
 * file name and appends '#' and a header number when the mapping knows the id. The mapping is
 * loaded on first use and cached. The file path resolver is created from the factory for the help
 * file map path on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Galmeria.Phoenix.CommonUI.Support.Help
{
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.CommonUI.Core;
	using Galmeria.Phoenix.Composition;

	[Export(typeof(IHelpManager), IsSingleton = true)]
	public class HelpManager : IHelpManager, ILoggable
	{
		private const string DefaultHelpFileId = "Help.ContextHelp";
		private const string HelpFileMappingPath = "Help/HelpFileMap.xml";

		private readonly Lazy<ILogging<HelpManager>> logging;
		/// <summary>
		/// Stays null until the HelpMapping property first reads it, which is why it is not
		/// readonly.
		/// </summary>
		private IReadOnlyDictionary<string, int> helpMapping;
		private readonly Lazy<IExternalResourceFilePathResolver> filePathResolver;
		private readonly Lazy<IActiveViewProvider> activeViewProvider;
		private readonly Lazy<IUsageLoggingCommon> usageLogger;
		private readonly Lazy<IHelpMappingProvider> helpMappingProvider;
		private readonly Lazy<IDocumentLauncher> documentLauncher;
		private IReadOnlyDictionary<string, int> HelpMapping
		{
			get
			{
				if (helpMapping == null)
				{
					// A null result from the provider becomes an empty dictionary, so the provider
					// is called at most once and unknown ids just produce the plain help file.
					helpMapping = helpMappingProvider.Value.GetHelpHeaderMapping() ??
						new Dictionary<string, int>();
				}

				return helpMapping;
			}
		}

		public ILogging Logging => logging?.Value;

		[ImportingConstructor]
		public HelpManager(
			Lazy<IActiveViewProvider> activeViewProvider,
			Lazy<IUsageLoggingCommon> usageLogger,
			Lazy<IHelpMappingProvider> helpMappingProvider,
			Lazy<IDocumentLauncher> documentLauncher,
			ExternalResourceFilePathResolver.Factory externalResourceProviderFactory,
			[Instance(IsOptional = true)] Lazy<ILogging<HelpManager>> logging = null)
		{
			this.logging = logging;
			this.activeViewProvider = activeViewProvider;
			this.usageLogger = usageLogger;
			this.helpMappingProvider = helpMappingProvider;
			this.documentLauncher = documentLauncher;
			// Wrapping the factory call in Lazy delays building the resolver until help is first
			// checked or shown.
			this.filePathResolver = new Lazy<IExternalResourceFilePathResolver>(
				() => externalResourceProviderFactory.Invoke(HelpFileMappingPath));
		}

		public void ShowHelp(string helpId)
		{
			this.Log().Debug($"Request to ShowHelp with helpId {(string.IsNullOrEmpty(helpId) ? "<NULL>" : helpId)}");
			if (string.IsNullOrEmpty(helpId))
			{
				helpId = FindCurrentHelpId();
				// FindCurrentHelpId falls back to the default id, so this branch is reached only
				// when a view model supplies an empty help id.
				if (string.IsNullOrEmpty(helpId))
				{
					this.Log().Warn("Unable to get context help ID for current view");
					return;
				}
			}

			string documentFileName = this.CreateHelpUrl(helpId);
			this.Log().Debug($"Launching help file: {documentFileName}");
			// A failed launch returns before usage logging, so only help that actually opened is
			// counted.
			if (this.documentLauncher.Value.LaunchHtml(documentFileName) != LaunchResult.Ok)
			{
				this.Log().Warn("Unable to open context help file for {0}", helpId);
				return;
			}

			if (documentFileName is null)
			{
				return;
			}

			string[] documentPaths = documentFileName.Split('#');
			if (0 < documentPaths.Length)
			{
				// For "Help.html#42" the split gives two parts, so the requested id is logged with
				// file name "Help.html"; a name without '#' gives one part and the default id is
				// logged instead.
				string resultHelpFile = documentPaths.Length > 1 ? helpId : DefaultHelpFileId;
				usageLogger.Value.LogHelpData(Path.GetFileName(documentPaths[0]), resultHelpFile);
			}
		}

		public bool CanShowHelp(string helpId)
		{
			// The help id is ignored: help is offered whenever the resolver found at least one
			// file.
			return filePathResolver.Value.Files.Count > 0;
		}

		private string FindCurrentHelpId()
		{
			IReadOnlyList<IView> activeViews = this.activeViewProvider.Value.GetActiveViewStack();
			foreach (IView view in activeViews)
			{
				string helpId = (view.ViewModel as IHelpIdProvider)?.HelpId;
				if (helpId != null)
				{
					return helpId;
				}
			}

			return DefaultHelpFileId;
		}

		private string CreateHelpUrl(string helpId)
		{
			// The file is always resolved for the default id. With a mapping entry of 42 for the
			// requested id and a resolved "Help.html", the result is "Help.html#42"; an unmapped
			// id yields just "Help.html".
			if (this.HelpMapping.ContainsKey(helpId))
			{
				string helpFile = this.filePathResolver.Value.GetFileNameOrDefault(
					DefaultHelpFileId);
				int headerId = this.HelpMapping[helpId];
				return $"{helpFile}#{headerId}";
			}

			return this.filePathResolver.Value.GetFileNameOrDefault(DefaultHelpFileId);
		}
	}
}
