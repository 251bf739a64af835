/*
 * Builds a throwaway Unity project folder under the temp directory from the repository's Packages
 * tree, an optional listener settings asset and a spatializer setting, then hands that folder to a
 * Host that runs text commands. Parallel test runs are disabled for the whole assembly, so the
 * tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A Unity project folder made from the repository's package, with a host working in it.</summary>
public class Project
{
    /// <summary>
    /// A new GUID for each Project gives each test its own folder.
    /// </summary>
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "soundfield-" + Guid.NewGuid().ToString("N"));
    public readonly Host Host;

    public Project(bool? autoCreateListener = true, string spatializer = "MSA Spatializer")
    {
        // Walks up from the test binaries' folder until it finds one that contains Packages.
        string repo = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(repo, "Packages"))) repo = Path.GetDirectoryName(repo);
        // Copies every package file except bin and obj build output, keeping each path relative to
        // the repository.
        foreach (string file in Directory.GetFiles(Path.Combine(repo, "Packages"), "*", SearchOption.AllDirectories).Where(f => !f.Contains("/bin/") && !f.Contains("/obj/")))
            Write(Path.GetRelativePath(repo, file), File.ReadAllText(file));
        // null writes no settings asset at all; true or false writes 1 or 0 for
        // autoCreateMLListener.
        if (autoCreateListener != null)
            Write("Assets/Resources/MSAGlobalScriptableObject.asset", "MonoBehaviour:\n  autoCreateMLListener: " + (autoCreateListener.Value ? 1 : 0) + "\n");
        Write("ProjectSettings/AudioManager.asset", "AudioManager:\n  m_SpatializerPlugin: " + spatializer + "\n");
        // Host is created only after every file is in place.
        Host = new Host(Folder);
    }

    public void Write(string path, string text)
    {
        path = Path.Combine(Folder, path);
        // Creates any missing parent folders so that nested paths can be written.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    public string Read(string path) => File.ReadAllText(Path.Combine(Folder, path));

    /// <summary>Runs the command lines and returns all they showed.</summary>
    public string Do(params string[] lines) => string.Concat(lines.Select(Host.Do));
}
