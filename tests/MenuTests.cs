/*
 * Drives the package's editor menus, windows, scene validation, gizmos and wire-shape drawing
 * through a Project, checking both the text each command line shows and the files it leaves
 * behind. Each test builds its own Project, so the tests share nothing but the two GUID constants.
 * Within a test the commands run in order, and later lines depend on earlier ones, such as a
 * window being opened before its fields are set.
 */
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Two 32-character hex GUIDs: the first is written into test files and the second is typed
    /// into the window as the replacement.
    /// </summary>
    const string Guid = "4f1c2a9e7b3d4e6f8a0b1c2d3e4f5a6b", NewGuid = "00112233445566778899aabbccddeeff";

    [Fact]
    public void AboutLogsTheVersionOnALaterTickAndShowsIt()
    {
        var p = new Project();
        // Choosing About shows nothing at once; the version log appears only after the next tick,
        // and the tick after that is empty, so it is logged once.
        Assert.Equal("", p.Do("menu MelreNix/MSA/About...", "windows"));
        Assert.Contains("Log: [MSA] Version is 1.0.0", p.Do("tick"));
        Assert.Contains("Label \"MSA Plugin Version 1.0.0\"", p.Do("window MLAbout"));
        Assert.Equal("", p.Do("tick"));
    }

    [Fact]
    public void AboutLogsTheErrorOfAFailedList()
    {
        var p = new Project();
        // An unparsable package.json makes the version lookup fail, so after the tick an error is
        // logged and no About window is listed.
        p.Write("Packages/com.melrenix.soundfield/package.json", "{ broken");
        string shown = p.Do("menu MelreNix/MSA/About...", "tick", "windows");
        Assert.Contains("Error: [MSA] ", shown);
        Assert.DoesNotContain("MLAbout", shown);
    }

    [Fact]
    public void ResolveMissingScriptsSeedsPackageJsonAndRewritesOnlyMetaFiles()
    {
        var p = new Project();
        p.Write("Assets/Audio/a.cs.meta", "guid: " + Guid + "\n");
        p.Write("Assets/b.prefab.meta", "fileFormatVersion: 2\nguid: " + Guid + "\n");
        // notes.txt holds the same GUID text but is not a .meta file, so it must come out
        // unchanged.
        p.Write("Assets/notes.txt", "guid: " + Guid);
        // Opening the window prefills Old GUID from the scanned files and also stores it as
        // lastGUID in the package's package.json.
        Assert.Contains("TextField \"Old GUID\" = \"" + Guid + "\"", p.Do("menu MelreNix/MSA/Resolve Missing Scripts", "window Resolve Missing Scripts"));
        Assert.Contains("\"lastGUID\":\"" + Guid + "\"", p.Read("Packages/com.melrenix.soundfield/package.json"));
        string shown = p.Do("set New GUID = " + NewGuid, "press Apply");
        // Apply reports per-file progress before closing with a result dialog.
        Assert.Contains("Progress: Fixing Assets... Assets/b.prefab.meta (0%)", shown);
        Assert.Contains("Dialog: Resolve Missing Scripts:", shown);
        Assert.Equal("guid: " + NewGuid + "\n", p.Read("Assets/Audio/a.cs.meta"));
        Assert.Equal("fileFormatVersion: 2\nguid: " + NewGuid + "\n", p.Read("Assets/b.prefab.meta"));
        Assert.Equal("guid: " + Guid, p.Read("Assets/notes.txt"));
    }

    [Fact]
    public void AnEmptyGuidDisablesApply()
    {
        var p = new Project();
        p.Write("Assets/a.meta", "guid: " + Guid);
        p.Do("menu MelreNix/MSA/Resolve Missing Scripts", "window Resolve Missing Scripts");
        // Clearing Old GUID replaces the Apply button with a disabled label, so pressing Apply
        // finds nothing to edit and the file keeps its GUID.
        string shown = p.Do("set Old GUID =", "press Apply");
        Assert.Contains("LabelField \"Please provide both GUIDs\" (disabled)", shown);
        Assert.Contains("nothing to edit: Apply", shown);
        Assert.Equal("guid: " + Guid, p.Read("Assets/a.meta"));
    }

    [Fact]
    public void ACancelledProgressBarLeavesTheFiles()
    {
        var p = new Project();
        p.Write("Assets/a.meta", "guid: " + Guid);
        // The cancel command is issued before Apply, so Apply ends with the progress bar cleared
        // and a.meta untouched.
        p.Do("menu MelreNix/MSA/Resolve Missing Scripts", "window Resolve Missing Scripts", "set New GUID = " + NewGuid, "cancel");
        Assert.Contains("Progress cleared", p.Do("press Apply"));
        Assert.Equal("guid: " + Guid, p.Read("Assets/a.meta"));
    }

    [Fact]
    public void ValidationCreatesATemporaryListenerThatLeavingEditModeRemoves()
    {
        var p = new Project();
        // With autoCreate true, loading a scene adds a listener object flagged DontSave.
        Assert.Contains("MSA Listener: MLListener (DontSave)", p.Do("load Main", "scene"));
        p.Do("new Kept", "add MLListener Kept");
        // Entering play mode removes the temporary listener and keeps the user's one, and with
        // exactly one left no warning appears.
        string shown = p.Do("play", "scene");
        Assert.DoesNotContain("MSA Listener", shown);
        Assert.Contains("Kept: MLListener", shown);
        Assert.DoesNotContain("Warning", shown);
    }

    /// <summary>
    /// Each row gives the autoCreate setting (null writes no settings asset), the spatializer
    /// written to AudioManager.asset, comma-separated commands, and the expected warning, or an
    /// empty string for none.
    /// </summary>
    [Theory]
    [InlineData(false, "MSA Spatializer", "new L,add MLListener L,new M,add MLListener M,play", "Warning: [MSA] Multiple MLListener components present")]
    [InlineData(false, "MSA Spatializer", "load Main", "Warning: [MSA] MLListener component is not present")]
    [InlineData(null, "MSA Spatializer", "load Main,scene", "")]
    [InlineData(null, "Other", "new S,add MLPointSource S,play", "Warning: [MSA] MSA Spatializer plugin is not set")]
    [InlineData(null, "Other", "load Main", "")]
    public void ValidationWarns(bool? autoCreate, string spatializer, string commands, string expected)
    {
        string shown = new Project(autoCreate, spatializer).Do(commands.Split(','));
        // An empty expectation means nothing may appear: Warning is renamed to MSA Listener so one
        // check rules out both a warning and an auto-created listener.
        if (expected.Length > 0)
            Assert.Contains(expected, shown);
        else
            Assert.DoesNotContain("MSA Listener", shown.Replace("Warning", "MSA Listener"));
    }

    [Fact]
    public void CreateMenusParentUnderTheSelectionAndAllowOneListener()
    {
        // Passing null omits the settings asset, so no listener is auto-created and only the menus
        // build the hierarchy.
        var p = new Project(null);
        p.Do("new Room", "select Room", "menu GameObject/MelreNix/MLPointSource", "menu GameObject/MelreNix/MLListener",
            "menu GameObject/MelreNix/MLAcousticAnalysis", "menu GameObject/MelreNix/MLAmbisonicSource");
        Assert.Equal("Scene Untitled\n  Room: \n    MLPointSource: MLPointSource\n    MSA Listener: MLListener\n    MLAcousticAnalysis: MLAcousticAnalysis\n    MLAmbisonicSource: MLAmbisonicSource\n",
            p.Do("scene").Replace("\r", ""));
        // With the selection cleared, a second listener menu only raises a dialog and adds
        // nothing.
        Assert.Equal("Dialog: MSA: MSA Listener is already present in the scene [Ok]\n", p.Do("select", "menu GameObject/MelreNix/MLListener").Replace("\r", ""));
    }

    [Fact]
    public void SelectionTurnsTheRadiationGizmoOnAndOff()
    {
        var p = new Project(null);
        p.Do("new A", "new B", "add MLPointSource A", "add MLPointSource B", "move B 1 0 0");
        // Selecting A draws one sphere at its origin; once B is selected that sphere is gone, and
        // B's sphere at (1,0,0) shows after the selection is cleared.
        Assert.Equal("Gizmos.DrawWireSphere (0.00, 0.00, 0.00) radius 1 RGBA(1, 1, 0, 0.5)\n", p.Do("select A", "gizmos").Replace("\r", ""));
        Assert.DoesNotContain("(0.00, 0.00, 0.00)", p.Do("select B", "gizmos"));
        Assert.Contains("(1.00, 0.00, 0.00)", p.Do("select", "gizmos"));
        // Turning Enable Gizmo off in B's inspector stops all gizmo output.
        p.Do("select B", "inspect", "set Enable Gizmo = false");
        Assert.Equal("", p.Do("gizmos"));
    }

    [Fact]
    public void MixerLinksThePointSourceById()
    {
        var p = new Project(null);
        p.Do("new A", "new B", "add MLPointSource A", "add MLPointSource B", "active off B");
        // B is inactive, so includeInactive must be true for B to be found; the test treats index
        // 1 as B.
        var sources = UnityEngine.Object.FindObjectsOfType<MelreNix.Soundfield.MLPointSource>(true);
        Assert.Contains("ObjectField \"Point Source: \" = B", p.Do("mixer " + sources[1].ID));
        Assert.Contains("ID = " + sources[0].ID, p.Do("set Point Source: = A"));
        // Choosing None stores -1 as the linked ID.
        Assert.Contains("ID = -1", p.Do("set Point Source: = None"));
    }

    [Fact]
    public void WireShapesDrawThroughTheTransform()
    {
        var p = new Project(null);
        string capsule = p.Do("capsule 1 2 3").Replace("\r", "");
        // A capsule at (1,2,3) draws ten wire primitives: its top arc is centred 0.5 above the
        // position, a disc sits 0.5 below it, and both have radius 0.5.
        Assert.Equal(10, capsule.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.Contains("Handles.DrawWireArc (1.00, 2.50, 3.00) normal (-1.00, 0.00, 0.00) from (0.00, 0.00, -1.00) angle -180 radius 0.5", capsule);
        Assert.Contains("Handles.DrawWireDisc (1.00, 1.50, 3.00) normal (0.00, 1.00, 0.00) radius 0.5", capsule);
        // Rotating 90 degrees about z turns the cylinder's axis onto x, so its lines run from x -1
        // to 1 and its end discs face along x.
        string cylinder = p.Do("cylinder 0 0 0 0 0 90").Replace("\r", "");
        Assert.StartsWith("Handles.DrawLine (-1.00, 0.00, -0.50) (1.00, 0.00, -0.50)\n", cylinder);
        Assert.Contains("Handles.DrawWireDisc (-1.00, 0.00, 0.00) normal (-1.00, 0.00, 0.00) radius 0.5", cylinder);
    }
}
