/*
 * Runs the built example once per test with a script of commands piped to it, then checks what it
 * printed and the .cfg it left behind. Run can seed that .cfg, starts the process in the new
 * folder so the config path resolves there, and closes input so the example's read loop ends.
 * World listings are cut apart on the plug-in's own object line, and menu controls are addressed
 * by the numbers the gui command prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The plug-in's settings are static, so each run is the built example as its own process, in a
/// new empty folder (the game's), fed commands a line each. The menu's controls, in English:
/// 3 language, 7 camera distance, 9 terrain detail, 10 sun, 11 moon, 12 first Apply,
/// 16 ocean, 20 moss, 23 small trees, 24 second Apply.
/// </summary>
public class JobTests
{
    const string InMain = "unload SonsTitleScene\nload SonsMain\n";
    /// <summary>
    /// F9 is the default menu key, as Load shows; one frame lets Update see the key and OnGUI draw
    /// the menu.
    /// </summary>
    const string OpenMenu = InMain + "key F9\nframe\n";

    static (string Output, string Cfg) Run(string commands, string cfg = null)
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string path = Path.Combine(dir, "BepInEx", "config", "BetterFPSLowSpecGPU.cfg");
        if (cfg != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, cfg);
        }
        var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "Example.dll")])
        {
            WorkingDirectory = dir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var process = Process.Start(start);
        process.StandardInput.Write(commands);
        // Without closing input, the example never reads null and ReadToEnd would wait forever.
        process.StandardInput.Close();
        // Reading all output before WaitForExit keeps a full pipe from stalling the child.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        // The cfg is null when nothing was ever written.
        return (output, File.Exists(path) ? File.ReadAllText(path) : null);
    }

    static int Count(string text, string pattern) => Regex.Matches(text, pattern).Count;

    [Fact]
    public void Load()
    {
        var (output, cfg) = Run(InMain + "frame\n");
        Assert.Contains("Loaded BetterFPSLowSpecsGPU 0.0.1 by PelmeFen", output);
        // Each section header starts a line with '[', and ConfigFile writes each section once, so
        // this counts the bound settings.
        Assert.Equal(15, Count(cfg, @"(?m)^\["));
        Assert.Contains("[- Scelta Tasto ApplicaImpostazioni]\n = F9\n", cfg);
        Assert.Contains("[Lingua Menu]\n = 1\n", cfg);
        Assert.Contains("[Distanza di rendering Camera]\n = 12000\n", cfg);
        Assert.Contains("[Qualita Terreno]\n = 0\n", cfg);
        Assert.Equal(11, Count(cfg, " = True"));
    }

    [Fact]
    public void SettingsKept()
    {
        // The seeded key is F10 and the language is Italian: the gui after F9 prints nothing, the
        // one after F10 shows both Apply buttons, and clicking control 20 turns moss off in the
        // cfg.
        var (output, cfg) = Run(InMain + "key F9\nframe\ngui\nkey F10\nframe\ngui\nclick 20\nframe\n",
            "[- Scelta Tasto ApplicaImpostazioni]\n = F10\n[Lingua Menu]\n = 0\n");
        Assert.Equal(2, Count(output, "button Applica Impostazioni"));
        Assert.Contains("[Rendering Muschio]\n = False", cfg);
        Assert.Contains("[- Scelta Tasto ApplicaImpostazioni]\n = F10", cfg);
    }

    [Fact]
    public void MenuInSonsMainOnly()
    {
        // Only the gui after OpenMenu may show the menu, with its two buttons. Presses before
        // SonsMain, a second press, and frames with SonsMainLoading or SonsTitleScene loaded draw
        // no menu. A stored terrain detail of 5 is expected back as 2.
        var (output, cfg) = Run("key F9\nframe\ngui\n" + OpenMenu + "gui\nkey F9\nframe\ngui\n"
            + "key F9\nframe\nload SonsMainLoading\nframe\ngui\nunload SonsMainLoading\n"
            + "key F9\nframe\nload SonsTitleScene\nframe\ngui\n",
            "[Qualita Terreno]\n = 5\n");
        Assert.Equal(2, Count(output, "button Apply Settings"));
        Assert.Contains("[Qualita Terreno]\n = 2\n", cfg);
    }

    [Fact]
    public void Language()
    {
        var (output, cfg) = Run(OpenMenu + "gui\nslide 3 0\nframe\ngui\nslide 3 1\nframe\ngui\n");
        Assert.Matches("(?s)Apply Settings.*Applica Impostazioni.*Apply Settings", output);
        // Four English matches come from two drawings of two buttons each, and two Italian matches
        // from the one drawing in between.
        Assert.Equal(4, Count(output, "button Apply Settings"));
        Assert.Equal(2, Count(output, "button Applica Impostazioni"));
        Assert.Contains("[Lingua Menu]\n = 1\n", cfg);

        (output, _) = Run(OpenMenu + "gui\n", "[Lingua Menu]\n = 5\n");
        // With language 5 stored, the slider shows 5 unclamped, since it is not dragged, and only
        // these four controls are drawn.
        Assert.Equal("0 box \n1 label     Language\n2 label  ITA          ENG\n3 slider 5\n", output[output.IndexOf("0 box")..]);
    }

    [Fact]
    public void FirstApply()
    {
        var (output, cfg) = Run(OpenMenu + "slide 7 500\nslide 9 1\nclick 10\nclick 12\nframe\nworld\n"
            + "slide 7 2980\nclick 10\nclick 11\nclick 12\nframe\nworld\n");
        // worlds[0] is the output before the first listing, and worlds[1] and worlds[2] follow
        // each world command.
        string[] worlds = output.Split("BetterFPSLowSpecGPU active\n");
        Assert.Contains("Main Camera active farClipPlane=500\n", worlds[1]);
        Assert.Contains("Site02Terrain Tess active heightmapMaximumLOD=1 heightmapPixelError=12\n", worlds[1]);
        // One sun click turns the sun off, and its cullingMask of 2 marks this. The second round
        // turns the sun back on and the moon off.
        Assert.Contains("SunLight active cullingMask=2\nMoonLight active cullingMask=-1\n", worlds[1]);
        // A drag to 2980 is expected to give 12000, both on the camera and in the cfg.
        Assert.Contains("Main Camera active farClipPlane=12000\n", worlds[2]);
        Assert.Contains("SunLight active cullingMask=-1\nMoonLight active cullingMask=2\n", worlds[2]);
        Assert.Contains("[Distanza di rendering Camera]\n = 12000\n", cfg);
    }

    [Fact]
    public void SecondApply()
    {
        var (output, _) = Run(OpenMenu + "click 20\nclick 24\nframe\nworld\n"
            + "click 16\nclick 23\nclick 24\nframe\nworld\nclick 16\nclick 24\nframe\nworld\n");
        string[] worlds = output.Split("BetterFPSLowSpecGPU active\n");
        Assert.Contains("Pool_Moss inactive\n", worlds[1]);
        Assert.Contains("OceanWaterFX inactive\nWaterRipplesNormalProjector inactive\nEnvironmentWWFX inactive\nPool_SmallTree active\n", worlds[1]);
        Assert.Contains("_Billboards_ active\nOcean active\nHLODLayers active\nTreeLodGrid active\nPool_SmallBush active\n", worlds[1]);
        Assert.Contains("Ocean inactive\n", worlds[2]);
        Assert.Contains("Pool_SmallTree inactive\n", worlds[2]);
        // Ocean stays inactive after its toggle is turned back on, because GameObject.Find skips
        // inactive objects; no exception is printed either.
        Assert.Contains("Ocean inactive\n", worlds[3]);
        Assert.DoesNotContain("Exception", output);
    }

    [Theory]
    [InlineData("false", "inactive")]
    [InlineData("true", "active")]
    public void Loading(string oceanWaves, string ocean)
    {
        // SonsMain loads without the menu ever opening, so the Ocean object follows only the
        // stored ocean waves value.
        var (output, _) = Run("load SonsMainLoading\nload SonsMain\nframe\nframe\nworld\n", $"[Rendering Onde Oceano]\n = {oceanWaves}\n");
        Assert.Contains($"\nOcean {ocean}\n", output);
        Assert.DoesNotContain("Exception", output);
    }
}
