/*
 * Runs download jobs through the download service of the shared updater fixture. One job fetches
 * two files from the fixture's file address, and the other asks for a file the server lacks. The
 * first test polls the job until its status is Completed. The second waits for the DownloadError
 * event and removes its handler at the end, because the service is shared by the whole collection.
 */
using System.IO;
using System.Threading;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Xunit;

[Collection("Updater")]
public class DownloadTests
{
    private readonly UpdaterFixture fixture;

    public DownloadTests(UpdaterFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void The_download_service_fetches_the_files_in_the_background_over_remoting()
    {
        var destination = Path.Combine(UpdaterFixture.Root, "download");
        // A job for two files from FilesUri into a folder of its own under the fixture root.
        var job = DownloadJobFactory.CreateDownloadJob(UpdaterFixture.FilesUri, destination, new[] { "data.bin", "setup.sh" });

        var started = fixture.DownloadService.StartNewJob(job);
        // Polled through the service rather than awaited by event: a controller of another test may
        // also listen to the facade's events.
        UpdaterFixture.WaitFor(() => fixture.DownloadService.UpdateJob(started).Status == DownloadJobStatus.Completed, "the download");

        // The progress reads 100 when the job is done, and the data file must have arrived whole
        // at 200000 bytes.
        Assert.Equal(100, fixture.DownloadService.GetDownloadProgress(started));
        Assert.Equal(200000, new FileInfo(Path.Combine(destination, "data.bin")).Length);
        Assert.True(File.Exists(Path.Combine(destination, "setup.sh")));
    }

    [Fact]
    public void A_file_missing_on_the_server_reports_an_error_that_allows_resuming()
    {
        var job = DownloadJobFactory.CreateDownloadJob(UpdaterFixture.FilesUri, Path.Combine(UpdaterFixture.Root, "download-missing"), new[] { "missing.bin" });
        DownloadErrorEventArgs error = null;
        var done = new ManualResetEventSlim();
        System.EventHandler<DownloadErrorEventArgs> handler = (s, e) => { error = e; done.Set(); };
        fixture.DownloadService.DownloadError += handler;
        try
        {
            var started = fixture.DownloadService.StartNewJob(job);

            // Waits up to 30 seconds for the event; the error must name the job that was started
            // and allow resuming.
            Assert.True(done.Wait(30000), "no DownloadError");
            Assert.Equal(started.JobId, error.DownloadJob.JobId);
            Assert.True(error.ResumePossible);
            // The failed job is canceled and the handler is removed in finally, so neither stays
            // behind in the shared service.
            fixture.DownloadService.CancelJob(started);
        }
        finally
        {
            fixture.DownloadService.DownloadError -= handler;
        }
    }
}
