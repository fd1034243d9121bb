/*
 * Loads an embedded asset bundle at startup, gives one bundled material a game shader, and adds a
 * "Bowtie" skin to CrocoBody once the body catalog is ready. A hook on Language.LoadStrings
 * registers the skin's display name after the game's own strings load. While the skin is built,
 * SkinDef.Awake is hooked with an empty handler so the original Awake body is skipped, and the
 * hook is removed afterwards. Each skin field is set through TryCatchThrow, so any failure is
 * logged with that field's label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using MonoMod.RuntimeDetour.HookGen;
using RoR2;
using UnityEngine;

namespace AcridBowtie
{
    [BepInPlugin("com.Lanronor.AcridBowtie", "AcridBowtie", "1.6.9")]
    public class AcridBowtiePlugin : BaseUnityPlugin
    {
        internal static AcridBowtiePlugin Instance { get; private set; }
        /// <summary>
        /// Yields null until Awake has set Instance.
        /// </summary>
        internal static ManualLogSource InstanceLogger => Instance?.Logger;

        /// <summary>
        /// Filled by ReplaceShaders with each material whose shader was swapped.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        private static AssetBundle assetBundle;

        private void Awake()
        {
            Instance = this;

            // The manifest resource name must match the embedded bundle exactly. The using block
            // disposes the stream once LoadFromStream returns.
            using (Stream assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AcridBowtie.lanronoracridbowtie"))
            {
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // Defers skin creation until the catalog is loaded, since FindBodyPrefab and
            // FindBodyIndex need it.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), (Action<Action<Language>, Language>)LanguageLoadStrings);
            // Must run after assetBundle is assigned above, because LoadMaterialWithReplacedShader
            // reads from it.
            ReplaceShaders();
        }

        private static void ReplaceShaders()
        {
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marBowtieAcrid.mat", "Hopoo Games/Deferred/Standard"));
        }

        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            Material material = assetBundle.LoadAsset<Material>(materialPath);
            // Shader.Find looks the shader up by name among those the game has loaded.
            material.shader = Shader.Find(shaderName);

            return material;
        }

        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            // The original loader runs first, so the token below is set after the game's own
            // strings.
            orig(self);

            self.SetStringByToken("LANRONOR_SKIN_ACRIDBOWTIESKIN_NAME", "Bowtie");
        }

        /// <summary>
        /// Never calls orig, so while this hook is attached the original SkinDef.Awake body does
        /// not run.
        /// </summary>
        private static void Nothing(Action<SkinDef> orig, SkinDef self)
        {
        }

        private static void BodyCatalogInit()
        {
            MethodInfo RoR2_SkinDef_Awake = typeof(SkinDef).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic);
            HookEndpointManager.Add(RoR2_SkinDef_Awake, (Action<Action<SkinDef>, SkinDef>)Nothing);

            AddCrocoBodyAcridBowtieSkinSkin();

            // Detaching right after construction leaves later SkinDefs with their normal Awake.
            HookEndpointManager.Remove(RoR2_SkinDef_Awake, (Action<Action<SkinDef>, SkinDef>)Nothing);
        }

        private static void AddCrocoBodyAcridBowtieSkinSkin()
        {
            string bodyName = "CrocoBody";
            string skinName = "AcridBowtieSkin";

            try
            {
                GameObject prefab = BodyCatalog.FindBodyPrefab(bodyName);
                ModelLocator modelLocator = prefab.GetComponent<ModelLocator>();
                GameObject model = modelLocator.modelTransform.gameObject;

                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                // Passing true includes inactive children. The index 2 used below depends on this
                // ordering.
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\AcridBowtie\\Icons\\AcridBowtieSkinIcon.png");
                });
                skin.name = skinName;
                skin.nameToken = "LANRONOR_SKIN_ACRIDBOWTIESKIN_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    // Uses the body's first skin as the base, so the new skin starts from it and
                    // applies its own changes.
                    skin.baseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    // Null leaves the skin without an unlockable requirement.
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Loads the same material asset whose shader was swapped during Awake.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marBowtieAcrid.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer = renderers[2]
                        }
                    };
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcridBowtie\\Meshes\\CrocoMesh.mesh"),
                            renderer = renderers[2]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                // Grows the array by one and puts the new skin in the last slot. For example, two
                // existing skins become three, and the new skin is at index 2.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                // Stores the extended array in the catalog entry for this body, so the catalog
                // lists the new skin too.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(prefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                // Any failure in the try block stops the rest of it. If it fails before the
                // resize, the skin is never added.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {ex.Message}");
                // TryCatchThrow wraps a field's failure so that Message names the field and
                // InnerException holds the real error; any other error is logged as it is.
                InstanceLogger.LogError(ex.InnerException ?? ex);
            }
        }

        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                // A null action does nothing.
                action?.Invoke();
            }
            catch (Exception ex)
            {
                // The label becomes the new exception's Message and the original error becomes its
                // InnerException, which the handler above logs.
                throw new Exception(message, ex);
            }
        }
    }
}
