/*
 * Calls CheckForUpdate against the local web server after rewriting the manifest file it serves. A
 * valid manifest comes back whole, and one that breaks the schema throws VersionManagerException.
 * A manifest naming a file absent from the server, a deleted manifest, or a download host that
 * does not resolve each yield null. Every test that edits the manifest writes the original text
 * back in finally, since all test classes share the fixture's server folder.
 */
using System.IO;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.VersionManager;
using Xunit;

[Collection("Updater")]
public class VersionManagerTests
{
    /// <summary>
    /// The fixture is received but not kept; the tests reach the server through UpdaterFixture's
    /// static members.
    /// </summary>
    public VersionManagerTests(UpdaterFixture fixture)
    {
    }

    [Fact]
    public void CheckForUpdate_returns_the_validated_manifest_from_the_web_service()
    {
        // A fresh version manager and proxy are built for each call, each with a new Guid.
        var manifest = UpdaterFixture.CreateVersionManager().CheckForUpdate(UpdateRequestFactory.CreateUpdateRequest(), System.Guid.NewGuid());

        Assert.Equal("1.1.0.0", manifest.Version);
        Assert.Equal(new[] { "data.bin", "setup.sh" }, manifest.DownloadJob.Files.ConvertAll(f => f.FileName));
    }

    [Fact]
    public void A_manifest_against_the_schema_is_refused()
    {
        var served = File.ReadAllText(UpdaterFixture.ManifestFile);
        try
        {
            File.WriteAllText(UpdaterFixture.ManifestFile, served.Replace("Version>1.1.0.0</", "Version>latest</"));

            Assert.Throws<VersionManagerException>(() =>
                UpdaterFixture.CreateVersionManager().CheckForUpdate(UpdateRequestFactory.CreateUpdateRequest(), System.Guid.NewGuid()));
        }
        finally
        {
            File.WriteAllText(UpdaterFixture.ManifestFile, served);
        }
    }

    [Fact]
    public void No_update_is_offered_when_the_server_lacks_a_file_or_has_no_manifest()
    {
        var served = File.ReadAllText(UpdaterFixture.ManifestFile);
        try
        {
            // missing.bin is not on the server, so the check returns null instead of throwing.
            File.WriteAllText(UpdaterFixture.ManifestFile, UpdaterFixture.Manifest("1.1.0.0", "missing.bin", "setup.sh"));
            Assert.Null(UpdaterFixture.CreateVersionManager().CheckForUpdate(UpdateRequestFactory.CreateUpdateRequest(), System.Guid.NewGuid()));

            // With no manifest to serve, the check also returns null; finally writes it back.
            File.Delete(UpdaterFixture.ManifestFile);
            Assert.Null(UpdaterFixture.CreateVersionManager().CheckForUpdate(UpdateRequestFactory.CreateUpdateRequest(), System.Guid.NewGuid()));
        }
        finally
        {
            File.WriteAllText(UpdaterFixture.ManifestFile, served);
        }
    }

    [Fact]
    public void No_update_is_offered_when_the_download_server_name_does_not_resolve()
    {
        var served = File.ReadAllText(UpdaterFixture.ManifestFile);
        try
        {
            // The .invalid top-level name is reserved and never resolves.
            File.WriteAllText(UpdaterFixture.ManifestFile, served.Replace(UpdaterFixture.FilesUri, "http://updates.invalid/files/update/"));

            Assert.Null(UpdaterFixture.CreateVersionManager().CheckForUpdate(UpdateRequestFactory.CreateUpdateRequest(), System.Guid.NewGuid()));
        }
        finally
        {
            File.WriteAllText(UpdaterFixture.ManifestFile, served);
        }
    }
}
