// The host's part: loads the title scene and the plug-in as BepInEx does, then plays the game's
// scenes, frames and the player's keys and clicks from commands on standard input, a line each.
using System;
using System.Globalization;
using System.Linq;
using BetterFPSLowSpecGPU;
using UnityEngine;
using UnityEngine.SceneManagement;

// SceneManager assigns each new GameObject to the scene loaded last, so until the next load,
// objects the plug-in makes here sit in SonsTitleScene and are removed when it unloads, unless
// DontDestroyOnLoad took them out of it.
SceneManager.LoadScene("SonsTitleScene", LoadSceneMode.Additive);
new Plugin().Load();

string line;
// ReadLine gives null once standard input is closed, which ends the loop and the process; an
// uncaught parse or index error ends it with a nonzero exit code instead.
while ((line = Console.ReadLine()) != null)
{
    // Removing empty entries turns a blank line into an empty array, so FirstOrDefault is null and
    // the null case skips it.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
        case "load":
            SceneManager.LoadScene(words[1], LoadSceneMode.Additive);
            // The game objects are made after the load, so they belong to SonsMain and an unload
            // of SonsMain removes them again.
            if (words[1] == "SonsMain")
                MakeGameObjects();
            break;
        case "unload":
            SceneManager.UnloadSceneAsync(words[1]);
            break;
        case "key":
            Engine.Key(Enum.Parse<KeyCode>(words[1]));
            break;
        case "click":
            // Clicks, slides and keys only reach the next frame, because Frame clears them
            // afterwards.
            Engine.Click(int.Parse(words[1]));
            break;
        case "slide":
            // With the invariant culture, "0.5" parses the same in every locale.
            Engine.Slide(int.Parse(words[1]), float.Parse(words[2], CultureInfo.InvariantCulture));
            break;
        case "frame":
            Engine.Frame();
            break;
        case "gui":
            // The printed index is the control number that click and slide take.
            for (int i = 0; i < Engine.Screen.Count; i++)
                Console.WriteLine($"{i} {Engine.Screen[i]}");
            break;
        case "world":
            foreach (GameObject o in Engine.Objects)
                Console.WriteLine($"{o.name} {(o.activeSelf ? "active" : "inactive")}"
                    + (o.GetComponent<Camera>() is Camera c ? $" farClipPlane={c.farClipPlane}" : "")
                    + (o.GetComponent<Terrain>() is Terrain t ? $" heightmapMaximumLOD={t.heightmapMaximumLOD} heightmapPixelError={t.heightmapPixelError}" : "")
                    + (o.GetComponent<Light>() is Light l ? $" cullingMask={l.cullingMask}" : ""));
            break;
        case null:
            break;
        default:
            Console.WriteLine($"unknown command: {line}");
            break;
    }
}

// The game's objects that the plug-in looks up, made when SonsMain loads.
static void MakeGameObjects()
{
    new GameObject("Main Camera").AddComponent<Camera>();
    new GameObject("Site02Terrain Tess").AddComponent<Terrain>();
    new GameObject("SunLight").AddComponent<Light>();
    new GameObject("MoonLight").AddComponent<Light>();
    // These objects have no components, so the world listing shows only whether each one is
    // active.
    foreach (string name in "_Billboards_ Ocean HLODLayers TreeLodGrid Pool_SmallBush Pool_Moss Pool_WoodChips Pool_BeachWaves OceanWaterFX WaterRipplesNormalProjector EnvironmentWWFX Pool_SmallTree".Split(' '))
        new GameObject(name);
}
