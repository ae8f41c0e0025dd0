/*
 * Unpacks the RabbitMq console tool into a RabbitMqConsole folder under the user's temp path and
 * returns the expected executable path. Extract downloads the manifest artifact first when it is
 * not yet downloaded. Dispose removes the folder, logging rather than throwing when deletion
 * fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.Common.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup;

public class RabbitMqConsoleTempInstaller : IDisposable
{
    private readonly ILog _log;
    private readonly string _tempFolder;

    public RabbitMqConsoleTempInstaller(ILog log)
    {
        _log = log;
        _tempFolder = Path.Combine(Path.GetTempPath(), "RabbitMqConsole");
    }

    public string Extract(IInstallContext installContext)
    {
        // Single throws unless the manifest lists exactly one artifact with this id.
        var artifact = installContext.ManifestReader.GetArtifacts().Single(a => a.Id == "PRIVITIA.Welfare.LifecareInstaller.RabbitMq.Console.zip");
        if (!artifact.IsDownloaded())
        {
            ArtifactsDownloader.DownloadArtifactFromManifest(installContext, artifact);
        }

        var zipPath = artifact.GetDownloadedPath();
        if (!string.IsNullOrEmpty(zipPath))
        {
            ExtractZip(zipPath);
        }

        // The path is returned even when no zip path was found and nothing was extracted.
        return Path.Combine(_tempFolder, "PRIVITIA.Welfare.LifecareInstaller.RabbitMq.Console.exe");
    }

    private void ExtractZip(string zipPath)
    {
        using var archive = new ZipArchive(zipPath, ZipArchiveMode.Read, new UTF8Encoding(), _log, null, null);
        foreach (var entry in archive.Entries)
        {
            // Entry paths are flattened to bare file names, so every file lands directly in the
            // temp folder.
            var fileName = Path.GetFileName(entry.Name);
            var filePath = Path.Combine(_tempFolder, fileName);
            archive.Extract(entry, filePath);
        }
    }

    public void Dispose()
    {
        if (Directory.Exists(_tempFolder) && !TryDeleteDirectory(_tempFolder))
        {
            _log.TraceMsg(LogEventType.Information, "Failed to delete " + _tempFolder);
        }
    }
    
    private static bool TryDeleteDirectory(string directoryPath)
    {
        var success = true;
        // Delete all files in the directory
        try
        {
            foreach (var filePath in Directory.GetFiles(directoryPath))
            {
                // Clearing attributes lets File.Delete remove read-only files.
                File.SetAttributes(filePath, FileAttributes.Normal);
                File.Delete(filePath);
            }

            // Recursively delete all subdirectories
            foreach (var subDirectory in Directory.GetDirectories(directoryPath))
            {
                success = TryDeleteDirectory(subDirectory);
            }

            // Delete the directory itself
            Directory.Delete(directoryPath);
        }
        catch (Exception)
        {
            success = false;
        }

        return success;
    }
}
