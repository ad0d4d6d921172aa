/*
 * Maps each FileFilter value to a pair of string-resource keys, one for a description and one for
 * an extension pattern, and turns a list of selected filters into a single pipe-separated filter
 * string. The lookup table is static and built once; BuildFileNameFilter reads it in the order the
 * caller passes the filters, resolves both keys of each entry through the given resolver, and
 * joins the results. No state changes between calls, so the same input and resolver texts always
 * give the same string.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System.Collections.Generic;

    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// FileFilterUtilities class.
    /// </summary>
    public static class FileFilterUtilities
    {
        /// <summary>
        /// filters list.
        /// </summary>
        private static readonly Dictionary<FileFilter, FileFilterData> filters = new Dictionary<FileFilter, FileFilterData>
            {
                {
                    FileFilter.Noah4, new FileFilterData
                                          {
                                              DescriptionKey = "String.Common.FileFilter.Noah4.Description",
                                              FileExtensionKey = "String.Common.FileFilter.Noah4.Filter"
                                          }
                },
                {
                    FileFilter.AllFiles, new FileFilterData
                                             {
                                                 DescriptionKey = "String.Common.FileFilter.AllFiles.Description",
                                                 FileExtensionKey = "String.Common.FileFilter.AllFiles.Filter"
                                             }
                }, 
                {
                    FileFilter.Csv, new FileFilterData
                                        {
                                            DescriptionKey = "String.Common.FileFilter.Csv.Description",
                                            FileExtensionKey = "String.Common.FileFilter.Csv.Filter"
                                        }
                }, 
                {
                    FileFilter.Text, new FileFilterData
                                         {
                                             DescriptionKey = "String.Common.FileFilter.Text.Description",
                                             FileExtensionKey = "String.Common.FileFilter.Text.Filter"
                                         }
                }, 
                {
                    FileFilter.Pdf, new FileFilterData
                                        {
                                            DescriptionKey = "String.Common.FileFilter.Pdf.Description",
                                            FileExtensionKey = "String.Common.FileFilter.Pdf.Filter"
                                        }
                },
                {
                    // The filters 179's ExportClientActivityLogModule offers for the exported activity log
                    FileFilter.Xml, new FileFilterData
                                        {
                                            DescriptionKey = "String.Common.FileFilter.Xml.Description",
                                            FileExtensionKey = "String.Common.FileFilter.Xml.Filter"
                                        }
                },
                {
                    FileFilter.CsvAndXml, new FileFilterData
                                        {
                                            DescriptionKey = "String.Common.FileFilter.CsvAndXml.Description",
                                            FileExtensionKey = "String.Common.FileFilter.CsvAndXml.Filter"
                                        }
                }
            };

        /// <summary>
        /// The build file name filter.
        /// </summary>
        /// <param name="phoenixStringResolver">
        /// The phoenix string resolver.
        /// </param>
        /// <param name="selectedFilters">
        /// The selected filters.
        /// </param>
        /// <returns>
        /// A string.
        /// </returns>
        public static string BuildFileNameFilter(IPhoenixStringResolver phoenixStringResolver, params FileFilter[] selectedFilters)
        {
            // Stays empty when no filters are passed, so an empty params array returns an empty
            // string rather than throwing.
            var fileNameFilter = string.Empty;

            // The caller's order is kept and nothing is removed, so a filter passed twice appears
            // twice in the result.
            for (var i = 0; i < selectedFilters.Length; i++)
            {
                // The indexer throws KeyNotFoundException for a FileFilter value that has no entry
                // in the table, so each new enum member needs a matching entry here.
                var fileFilterData = filters[selectedFilters[i]];

                // Both keys are resolved on every call, so the text follows whatever the resolver
                // currently returns for them.
                var description = phoenixStringResolver.GetString(fileFilterData.DescriptionKey);
                var fileExtension = phoenixStringResolver.GetString(fileFilterData.FileExtensionKey);

                // The separator goes before every pair except the first, so the result has no
                // leading or trailing pipe.
                if (i > 0)
                {
                    fileNameFilter += "|";
                }

                // Only the extension text is trimmed; the description is kept as resolved.
                // Example: Csv then Text gives "CsvDesc|CsvExt|TextDesc|TextExt", four fields
                // joined by three pipes.
                fileNameFilter += description + "|" + fileExtension.Trim();
            }

            // Each pair adds two fields, so n filters always give 2n fields separated by pipes.
            return fileNameFilter;
        }
    }
}
