/*
 * Turns a WPF FixedDocument into PDF bytes in two in-memory steps. First it serializes the
 * document into an uncompressed XPS package held in a MemoryStream. Then it passes that stream to
 * the Syncfusion XPS-to-PDF converter and saves the result into a second MemoryStream.
 * FixedDocumentToPdf chains the two steps. If either step fails, it logs the error, releases its
 * own output stream and rethrows.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using Syncfusion.Pdf;
using Syncfusion.XPS;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public static class FileFormatUtilities
    {
        public static MemoryStream FixedDocumentToXps(this FixedDocument document)
        {
            var stream = new MemoryStream();
            try
            {
                // The using blocks close before the return so the package, XPS document and
                // serializer finish writing into the stream; the stream itself stays open and
                // belongs to the caller.
                using (var package = Package.Open(stream, FileMode.Create))
                using (var xpsDoc = new XpsDocument(package, CompressionOption.NotCompressed))
                using (var xpsPackagingPolicy = new XpsPackagingPolicy(xpsDoc))
                using (var rsm = new XpsSerializationManager(xpsPackagingPolicy, false))
                {
                    rsm.SaveAsXaml(document);
                    // Commit completes the serialization started by SaveAsXaml; it must run before
                    // the package is closed.
                    rsm.Commit();
                }
                return stream;
            }
            catch (Exception e)
            {
                stream.Close();
                typeof(FileFormatUtilities).Logger().Error("Couldn't convert FixedDocument to XPS format", e);
                throw;
            }
        }

        public static MemoryStream XpsToPdf(this Stream xpsStream)
        {
            // The caller owns the returned stream on success; on failure it is disposed here so
            // nothing half-written escapes.
            var target = new MemoryStream();
            try
            {
                using (var doc = new XPSToPdfConverter().Convert(xpsStream))
                {
                    doc.Save(target);
                    return target;
                }
            }
            catch (Exception e)
            {
                target.Dispose();
                typeof(FileFormatUtilities).Logger().Error("Couldn't convert document from XPS to PDF format", e);
                throw;
            }
        }

        public static byte[] FixedDocumentToPdf(this FixedDocument document)
        {
            // The intermediate XPS stream is disposed once the conversion ends. ToArray copies the
            // PDF bytes out, so the returned array does not depend on either stream.
            using (var xpsStream = document.FixedDocumentToXps())
                return xpsStream.XpsToPdf().ToArray();
        }
    }
}
