/*
 * Base for import-client support: ShowOpenFileDialog asks the user for one Noah 4 file through a
 * Win32 open dialog with a localized title and filter, and each subclass names its preference
 * category.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Microsoft.Win32;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public abstract class ImportClientSupportBase : IImportClientsSupport
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;

        protected ImportClientSupportBase(
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IPhoenixStringResolver> phoenixStringResolver)
        {
            this.preferenceManager = preferenceManager;
            this.phoenixStringResolver = phoenixStringResolver;
        }

        protected abstract string GetPreferenceCategory();

        public string ShowOpenFileDialog()
        {
            // The filter lists Noah 4 files only, with its display text resolved through the
            // string resolver.
            var selectFileDialog = new OpenFileDialog
            {
                Title = phoenixStringResolver.Value.GetString("String.ImportClients.OpenFileDialog.Title"),
                Filter = FileFilterUtilities.BuildFileNameFilter(this.phoenixStringResolver.Value, FileFilter.Noah4)
            };

            var result = selectFileDialog.ShowDialog();

            // A cancelled dialog yields null instead of a file name.
            var file = result.Value ? selectFileDialog.FileName : null;
            return file;
        }
    }
}
