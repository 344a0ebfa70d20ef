/*
 * Adds an in-game settings window that trades visual detail for frame rate. Load registers the
 * nested MonoBehaviour with the IL2CPP runtime and attaches it to a persistent hidden GameObject,
 * whose Update and OnGUI then run every frame. All settings live in static ConfigEntry fields
 * bound to one config file. The window edits these entries in place, and the two apply methods
 * read them to change the camera, terrain, lights and named scene objects. The window opens only
 * in the main scene, through a configurable key. Loading and title scenes keep it closed, and the
 * loading scene also hides the ocean when that option is off.
 */
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using BepInEx;
using BepInEx.Configuration;
using Il2CppInterop.Runtime.Injection;
using System;
using Il2CppInterop.Runtime;
using BepInEx.Unity.IL2CPP;
using System.Reflection;
namespace BetterFPSLowSpecGPU 
{
     /// <summary>
     /// The attribute takes the GUID, NAME and VERSION constants declared in this class, not the
     /// ones in PluginInfo.
     /// </summary>
     [BepInPlugin(GUID, NAME, VERSION)]
    public class Plugin : BasePlugin
    {
        /// <summary>
        /// Keeps no settings of its own apart from the menu flag. It reads and writes the outer
        /// class's static entries, so any instance sees the same values.
        /// </summary>
        public class Impostazioni :MonoBehaviour
        {
            public Impostazioni()
            {}
            /// <summary>
            /// Decides whether OnGUI draws the window. The apply-settings key flips it in the main
            /// scene, and it is forced to false on every frame in which the loading or title scene
            /// is valid, so the window starts closed after those scenes.
            /// </summary>
            public bool attivamenu=false;
            /// <summary>
            /// Runs every frame while the loading scene is valid, not once. After the first call
            /// "Ocean" is inactive, so GameObject.Find no longer returns it and the next call
            /// passes over it.
            /// </summary>
            void FixOggetti()
            {

              if(renderingoceano.Value==false)
                {
                    GameObject.Find("Ocean")?.SetActive(false);
                }
            
            }
            /// <summary>
            /// Applies the top-panel settings at once, unlike the bottom panel. It looks up
            /// "Site02Terrain Tess", "SunLight" and "MoonLight" by name on each call and expects
            /// each to exist, be active and carry the component it reads, and it expects a main
            /// camera.
            /// </summary>
            void ApplicaImpostazioni1()
            {
                // The slider stops at 3000, so anything above 2970 counts as maximum and is
                // widened to 12000, the same as the default. For example, 2985 gives a far plane
                // of 12000, while 1500 is applied as 1500. The widened value is also written back
                // to the config entry.
                if(cameradistanza.Value>2970f)
                {
                  cameradistanza.Value=12000f;
                }
                Camera.main.farClipPlane=cameradistanza.Value;
                // heightmapMaximumLOD skips that many levels of heightmap detail, so 0 is full
                // detail and 2 is the coarsest the menu allows. The pixel error is set to 12
                // whatever the setting.
                GameObject.Find("Site02Terrain Tess").GetComponent<Terrain>().heightmapMaximumLOD=qualitaterreno.Value;
                GameObject.Find("Site02Terrain Tess").GetComponent<Terrain>().heightmapPixelError=12;
                // A culling mask of -1 has every bit set, so the light affects all layers. A mask
                // of 2 sets only bit 1, so the light affects layer 1 alone. The two conditions
                // exclude each other, so exactly one assignment runs for each light.
                if(ombresole.Value==true)
                {
                GameObject.Find("SunLight").GetComponent<Light>().cullingMask=-1;
                }
                if(ombresole.Value==false)
                {
                GameObject.Find("SunLight").GetComponent<Light>().cullingMask=2;
                }
                 if(ombreluna.Value==true)
                {
                GameObject.Find("MoonLight").GetComponent<Light>().cullingMask=-1;
                }
                if(ombreluna.Value==false)
                {
                GameObject.Find("MoonLight").GetComponent<Light>().cullingMask=2;
                }
            }
            /// <summary>
            /// Sets the activity of scene objects from the toggles. GameObject.Find only returns
            /// active objects, so after one is turned off, a later call passes over it. That is why
            /// the menu says these can only be disabled during play, and they come back on a fresh
            /// load.
            /// </summary>
            void ApplicaImpostazioni2()
            {
                // Passing true leaves an active object as it is. Passing false hides the object
                // until the next scene load.
                GameObject.Find("_Billboards_")?.SetActive(billboards.Value);
                // The ocean is only ever switched off here, never back on, in the same way as
                // FixOggetti.
                if(renderingoceano.Value==false)
                {
                    GameObject.Find("Ocean")?.SetActive(false);
                }
                GameObject.Find("HLODLayers")?.SetActive(hlodlayers.Value);
                GameObject.Find("TreeLodGrid")?.SetActive(treelodgrid.Value);
                GameObject.Find("Pool_SmallBush")?.SetActive(smallbush.Value);
                GameObject.Find("Pool_Moss")?.SetActive(muschio.Value);
                GameObject.Find("Pool_WoodChips")?.SetActive(truciolilegno.Value);
                GameObject.Find("Pool_BeachWaves")?.SetActive(ondespiaggia.Value);
                // These three effects are hidden on every apply, whatever the toggles say, and no
                // menu option controls them.
                GameObject.Find("OceanWaterFX")?.SetActive(false);
                GameObject.Find("WaterRipplesNormalProjector")?.SetActive(false);
                GameObject.Find("EnvironmentWWFX")?.SetActive(false);
                GameObject.Find("Pool_SmallTree")?.SetActive(piccolialberi.Value);
            }
            /// <summary>
            /// Checks three scenes by name on every frame. The checks are separate ifs, so every
            /// one that matches runs. If the loading or title scene is valid together with the main
            /// scene, a key toggle made earlier in the same frame is undone.
            /// </summary>
            void Update()
            {
                if(SceneManager.GetSceneByName("SonsMain").IsValid()==true)
                {
                    // GetKeyDown is true only on the frame the key goes down, so holding the key
                    // toggles the menu once.
                    if(Input.GetKeyDown(applicaimpostazioni.Value))
                    {
                        if(attivamenu==true)
                        {
                            attivamenu=false;
                        }
                        else if(attivamenu==false)
                        {
                            attivamenu=true;
                        }
                    // This runs only on a key press. It pulls a terrain value above 2, which could
                    // come from the config file, back into the menu's 0 to 2 range before the
                    // window shows it.
                    if(qualitaterreno.Value>2)
                    {
                     qualitaterreno.Value=2;
                    }
                    }
                }
                
                // While loading, the menu is kept shut and the ocean option is enforced on each
                // frame.
                if(SceneManager.GetSceneByName("SonsMainLoading").IsValid()==true)
                {
                    attivamenu=false;
                    FixOggetti();
                }
                if(SceneManager.GetSceneByName("SonsTitleScene").IsValid()==true)
                {
                    attivamenu=false;
                }
            }

            /// <summary>
            /// The GUI is immediate-mode, so the whole window is rebuilt and every control is read
            /// again on each GUI event. Each control writes its result straight into its config
            /// entry. Nothing is drawn while attivamenu is false.
            /// </summary>
            void OnGUI()
            {
                if(attivamenu==true)
                {
              GUILayout.BeginArea(new Rect(0f,0f,160f,60f));
              GUI.Box(new Rect(0f,0f,130f,50f),"");
              GUILayout.Label("<size=18><b>    Language</b></size>");
              GUILayout.Space(-10f);
              GUILayout.Label("<size=18><b> ITA          ENG</b></size>");
              GUILayout.BeginArea(new Rect(40f,26f,40f,60f));
              // The slider spans 0 to 1 and is rounded, so it snaps to 0 (Italian) or 1 (English).
              // Any other stored number draws only this language box, because only 0 and 1 have
              // branches below.
              linguaggio.Value=Mathf.RoundToInt(GUILayout.HorizontalSlider(linguaggio.Value,0f,1f));
              GUILayout.EndArea();
              GUILayout.EndArea();

              // The Italian and English branches have the same layout with translated text. A
              // change to one must be copied to the other to keep them in step.
              if(linguaggio.Value==0)
              {
                 // The top panel holds the settings that ApplicaImpostazioni1 applies at once. The
                 // bottom panel, at y 210, holds the object toggles for ApplicaImpostazioni2.
                 GUILayout.BeginArea(new Rect(0f, 50f,390f, 400f));
                 GUI.Box(new Rect(0f, 0f, 380f,160f),"");
                 GUI.Label(new Rect(100f, -2f, 280f,80f),"<b>Better FPS Low Spec GPU By PelmeFen</b>");
                          GUILayout.Space(20f);
                 GUILayout.BeginVertical();

                 GUILayout.BeginHorizontal();
                 GUILayout.Label("<size=16>   Bassa       <b>Distanza visiva Camera</b>        Massima</size>");
                 GUILayout.EndHorizontal();
                         GUILayout.Space(-5f);
                 GUILayout.BeginHorizontal();
                 GUILayout.Space(70f);
                 // The raw float is stored without snapping. ApplicaImpostazioni1 maps the top of
                 // this range to 12000.
                 cameradistanza.Value=GUILayout.HorizontalSlider(cameradistanza.Value,30f,3000f);
                 GUILayout.Space(100f);
                 GUILayout.EndHorizontal();

                 GUILayout.Label("<size=16>   Basso    <b>Dettagli Geometria Terreno</b>     Massimo</size>");
                         GUILayout.Space(-5f);
                         GUILayout.BeginHorizontal();
                 GUILayout.Space(70f);
                 // The range runs from 2 to 0, which reverses the slider: the right end, labelled
                 // maximum, gives 0, which is full terrain detail. Rounding keeps the value at 0,
                 // 1 or 2.
                 qualitaterreno.Value=Mathf.RoundToInt(GUILayout.HorizontalSlider(qualitaterreno.Value,2f,0f));
                 GUILayout.Space(100f);
                 GUILayout.EndHorizontal();
 
                 GUILayout.BeginHorizontal();
                 GUILayout.Space(10f);
                 // Toggles only change the stored values. Nothing in the scene changes until the
                 // apply button below is clicked.
                 ombresole.Value=GUILayout.Toggle(ombresole.Value,"<size=16><b> Ombre Luce Solare</b></size>");
                 ombreluna.Value=GUILayout.Toggle(ombreluna.Value,"<size=16><b> Ombre Luce Lunare</b></size>");
                 GUILayout.EndHorizontal();
                         GUILayout.Space(5f);

                 GUILayout.BeginHorizontal();
                 GUILayout.Space(110f);
                 // GUILayout.Button returns true only on the click event, so ApplicaImpostazioni1
                 // runs once per click.
                 if (GUILayout.Button("<size=18>Applica Impostazioni</size>",GUILayout.ExpandWidth(false)))
                 {
                 ApplicaImpostazioni1();
                 }
                 GUILayout.EndHorizontal();

                 GUILayout.EndVertical();
                 GUILayout.EndArea();

                 GUILayout.BeginArea(new Rect(0f, 210f, 390f, 330f));
                 GUI.Box(new Rect(0f, 0f, 380f,330f),"");
                 GUI.Label(new Rect(10f,5f,370f,80f),"<size=16><color=red><b>Importante</b></color>: Queste Opzioni si Applicano SOLO ad un Nuovo Caricamento della Partita\nMentre sei in Partita Puoi solo Disattivarle</size>");

                 GUILayout.BeginHorizontal();
                 GUILayout.Space(35f);
                 GUILayout.BeginVertical();

                 GUILayout.Space(70f);

                 // Each toggle here feeds one SetActive call in ApplicaImpostazioni2. Only the
                 // label text ties a control to its object, so a new option needs both a toggle
                 // and a call there.
                 billboards.Value=GUILayout.Toggle(billboards.Value,"<size=16><b> Rendering Texture 2D Molto Distanti</b></size>");
                 renderingoceano.Value=GUILayout.Toggle(renderingoceano.Value,"<size=16><b> Rendering Onde Oceano</b></size>");
                 hlodlayers.Value=GUILayout.Toggle(hlodlayers.Value,"<size=16><b>[HLODLayers] Rendering di Alcuni Elementi Distanti</b></size>");
                 treelodgrid.Value=GUILayout.Toggle(treelodgrid.Value,"<size=16><b> Rendering Alberi Molto Distanti</b></size>");
                 smallbush.Value=GUILayout.Toggle(smallbush.Value,"<size=16><b> Rendering Vegetazione Piante Piccole</b></size>");
                 muschio.Value=GUILayout.Toggle(muschio.Value,"<size=16><b> Rendering Muschio</b></size>");
                 truciolilegno.Value=GUILayout.Toggle(truciolilegno.Value,"<size=16><b> Rendering Particellare Pezzi di Legno</b></size>");
                 ondespiaggia.Value=GUILayout.Toggle(ondespiaggia.Value,"<size=16><b> Rendering Onde su Spiaggia</b></size>");
                 piccolialberi.Value=GUILayout.Toggle(piccolialberi.Value,"<size=16><b> Rendering Alberi Piccoli</b></size>");

                 GUILayout.EndVertical();
                 GUILayout.EndHorizontal();
                         GUILayout.Space(5f);

                 GUILayout.BeginHorizontal();
                 GUILayout.Space(110f);
                 if (GUILayout.Button("<size=18>Applica Impostazioni</size>",GUILayout.ExpandWidth(false)))
                 {
                 ApplicaImpostazioni2();
                 }
                 GUILayout.EndHorizontal();

                 GUILayout.EndArea();
              }
              
              // Matches the Italian branch above control for control, including both apply
              // buttons.
              if(linguaggio.Value==1)
              {
                 GUILayout.BeginArea(new Rect(0f, 50f,390f, 400f));
                 GUI.Box(new Rect(0f, 0f, 380f,160f),"");
                 GUI.Label(new Rect(100f, -2f, 280f,80f),"<b>Better FPS Low Spec GPU By PelmeFen</b>");
                          GUILayout.Space(20f);
                 GUILayout.BeginVertical();

                 GUILayout.BeginHorizontal();
                 GUILayout.Label("<size=16>   Low       <b>Camera Viewing Distance</b>         Max</size>");
                 GUILayout.EndHorizontal();
                         GUILayout.Space(-5f);
                 GUILayout.BeginHorizontal();
                 GUILayout.Space(70f);
                 cameradistanza.Value=GUILayout.HorizontalSlider(cameradistanza.Value,30f,3000f);
                 GUILayout.Space(100f);
                 GUILayout.EndHorizontal();

                 GUILayout.Label("<size=16>   Low    <b>Terrain Geometry Details</b>     Max</size>");
                         GUILayout.Space(-5f);
                         GUILayout.BeginHorizontal();
                 GUILayout.Space(70f);
                 qualitaterreno.Value=Mathf.RoundToInt(GUILayout.HorizontalSlider(qualitaterreno.Value,2f,0f));
                 GUILayout.Space(100f);
                 GUILayout.EndHorizontal();
 
                 GUILayout.BeginHorizontal();
                 GUILayout.Space(10f);
                 ombresole.Value=GUILayout.Toggle(ombresole.Value,"<size=16><b> Sun Light Shadows</b></size>");
                 ombreluna.Value=GUILayout.Toggle(ombreluna.Value,"<size=16><b> Moon Light Shadows</b></size>");
                 GUILayout.EndHorizontal();
                         GUILayout.Space(5f);

                 GUILayout.BeginHorizontal();
                 GUILayout.Space(110f);
                 if (GUILayout.Button("<size=18>Apply Settings</size>",GUILayout.ExpandWidth(false)))
                 {
                 ApplicaImpostazioni1();
                 }
                 GUILayout.EndHorizontal();

                 GUILayout.EndVertical();
                 GUILayout.EndArea();

                 GUILayout.BeginArea(new Rect(0f, 210f, 390f, 330f));
                 GUI.Box(new Rect(0f, 0f, 380f,330f),"");
                 GUI.Label(new Rect(10f,5f,370f,80f),"<size=16><color=red><b>Warning</b></color>: These Options ONLY Apply to a New Game Load\nWhile in the Game You can Only Disable them</size>");

                 GUILayout.BeginHorizontal();
                 GUILayout.Space(35f);
                 GUILayout.BeginVertical();

                 GUILayout.Space(70f);

                 billboards.Value=GUILayout.Toggle(billboards.Value,"<size=16><b> Render Texture 2D Far Distance</b></size>");
                 renderingoceano.Value=GUILayout.Toggle(renderingoceano.Value,"<size=16><b> Render Ocean Waves</b></size>");
                 hlodlayers.Value=GUILayout.Toggle(hlodlayers.Value,"<size=16><b>Render Some Distant Elements</b></size>");
                 treelodgrid.Value=GUILayout.Toggle(treelodgrid.Value,"<size=16><b> Render Distant Trees</b></size>");
                 smallbush.Value=GUILayout.Toggle(smallbush.Value,"<size=16><b> Render Small Bush</b></size>");
                 muschio.Value=GUILayout.Toggle(muschio.Value,"<size=16><b> Render Moss</b></size>");
                 truciolilegno.Value=GUILayout.Toggle(truciolilegno.Value,"<size=16><b> Render Wood Chips Particle</b></size>");
                 ondespiaggia.Value=GUILayout.Toggle(ondespiaggia.Value,"<size=16><b> Render Beach Waves</b></size>");
                 piccolialberi.Value=GUILayout.Toggle(piccolialberi.Value,"<size=16><b> Render Small Trees</b></size>");

                 GUILayout.EndVertical();
                 GUILayout.EndHorizontal();
                         GUILayout.Space(5f);

                 GUILayout.BeginHorizontal();
                 GUILayout.Space(110f);
                 if (GUILayout.Button("<size=18>Apply Settings</size>",GUILayout.ExpandWidth(false)))
                 {
                 ApplicaImpostazioni2();
                 }
                 GUILayout.EndHorizontal();

                 GUILayout.EndArea();
              }
                }


            }

            public void FinestraprincipaleGUI(int windowID)
            { }
        }

        public const string GUID = "PelmeFen.BetterFPSLowSpecsGPU";
        public const string NAME = "BetterFPSLowSpecsGPU";
        public const string VERSION = "0.0.1";
        public const string AUTHOR = "PelmeFen";

        /// <summary>
        /// Passing true saves the file when the ConfigFile is constructed. Because this is a static
        /// initializer, the file and every entry below exist by the time Impostazioni first reads
        /// them.
        /// </summary>
        public static ConfigFile configFile = new ConfigFile(System.IO.Path.Combine(Paths.ConfigPath, "BetterFPSLowSpecGPU.cfg"), true);

        /// <summary>
        /// Each entry uses its section name as its identity and an empty key. Renaming a section
        /// string therefore makes that entry start again from its default.
        /// </summary>
        public static ConfigEntry<KeyCode> applicaimpostazioni = configFile.Bind("- Scelta Tasto ApplicaImpostazioni", "", KeyCode.F9);

        /// <summary>
        /// The default of 1 opens the menu in English.
        /// </summary>
        public static ConfigEntry<int> linguaggio = configFile.Bind("Lingua Menu", "", 1);

        /// <summary>
        /// The default of 12000 lies beyond the slider's maximum of 3000 and matches the value
        /// ApplicaImpostazioni1 substitutes for the top of the range.
        /// </summary>
        public static ConfigEntry<float> cameradistanza = configFile.Bind<float>("Distanza di rendering Camera", "", 12000f);
        /// <summary>
        /// 0 means full terrain detail, and the menu offers 0 to 2.
        /// </summary>
        public static ConfigEntry<int> qualitaterreno = configFile.Bind<int>("Qualita Terreno", "", 0);
        public static ConfigEntry<bool> ombresole = configFile.Bind<bool>("Ombre Luce Solare", "", true);
        public static ConfigEntry<bool> ombreluna = configFile.Bind<bool>("Ombre Luce Lunare", "", true);
        public static ConfigEntry<bool> billboards = configFile.Bind<bool>("Rendering Texture 2D Molto Distanti", "", true);
        public static ConfigEntry<bool> renderingoceano = configFile.Bind<bool>("Rendering Onde Oceano", "", true);
        public static ConfigEntry<bool> hlodlayers = configFile.Bind<bool>("Rendering di alcuni Elementi Distanti", "", true);
        public static ConfigEntry<bool> treelodgrid = configFile.Bind<bool>("Rendering Alberi Molto Distanti", "", true);
        public static ConfigEntry<bool> smallbush = configFile.Bind<bool>("Rendering Vegetazione Piccole Piante", "", true);
        public static ConfigEntry<bool> muschio = configFile.Bind<bool>("Rendering Muschio", "", true);
        public static ConfigEntry<bool> truciolilegno = configFile.Bind<bool>("Rendering Particellari pezzi di Legno", "", true);
        public static ConfigEntry<bool> ondespiaggia = configFile.Bind<bool>("Rendering Onde su Spiaggia", "", true);
        public static ConfigEntry<bool> piccolialberi = configFile.Bind<bool>("Rendering Piccoli Alberi", "", true);

        /// <summary>
        /// Impostazioni must be registered with the IL2CPP runtime before AddComponent, which
        /// cannot attach an unregistered managed type.
        /// </summary>
        public override void Load()
        {
            Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly());
            Il2CppInterop.Runtime.Injection.ClassInjector.RegisterTypeInIl2Cpp<Impostazioni>();

            GameObject impostazioniobj = new GameObject("BetterFPSLowSpecGPU");
            // HideAndDontSave keeps the object out of the hierarchy and out of saved scenes.
            // DontDestroyOnLoad below keeps it alive across scene changes, so the scene checks in
            // Update go on running.
            impostazioniobj.hideFlags = HideFlags.HideAndDontSave;
            impostazioniobj.AddComponent<Impostazioni>();

            UnityEngine.Object.DontDestroyOnLoad(impostazioniobj);

            Log.LogInfo($"Loaded {NAME} {VERSION} by {AUTHOR}");
        }
    }
}
