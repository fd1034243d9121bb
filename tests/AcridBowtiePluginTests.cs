/*
 * Checks that adding the AcridBowtiePlugin component makes a catalog load give CrocoBody an
 * appended bowtie skin, that Language returns the skin's name after every LoadStrings, and that a
 * skin list the plug-in cannot use is reported on the console. The plug-in is added once, before
 * any test builds a catalog. Each test then triggers it by calling SetBodyPrefabs through
 * LoadCrocoModel. BodyCatalog is static and shared, so each test rebuilds it.
 */
using System;
using System.IO;
using RoR2;
using UnityEngine;
using Xunit;

namespace AcridBowtie.Tests
{
    public class AcridBowtiePluginTests
    {
        /// <summary>
        /// Runs once before the class is first used, so all three tests share one plug-in instance.
        /// </summary>
        static AcridBowtiePluginTests()
        {
            new GameObject("BepInEx_Manager").AddComponent<AcridBowtiePlugin>();
        }

        // CrocoBody's index is 1; each model has three renderers.
        private static GameObject LoadCrocoModel(SkinDef[] skins)
        {
            GameObject model = null;
            // Both models get the same skins array. The model returned is CrocoBody's, the last
            // one built.
            GameObject[] prefabs = { new GameObject("CommandoBody"), new GameObject("CrocoBody") };
            foreach (GameObject prefab in prefabs)
            {
                model = new GameObject("mdl");
                model.AddComponent<Renderer>();
                model.AddComponent<Renderer>();
                model.AddComponent<Renderer>();
                model.AddComponent<ModelSkinController>().skins = skins;
                prefab.AddComponent<ModelLocator>().modelTransform = model.transform;
            }
            // Copies each controller's skins into BodyCatalog.skins, then runs the availability
            // callbacks.
            BodyCatalog.SetBodyPrefabs(prefabs);
            return model;
        }

        [Fact]
        public void AddsBowtieSkinLastToCrocoBody()
        {
            SkinDef defaultSkin = new SkinDef();
            GameObject model = LoadCrocoModel(new[] { defaultSkin });
            // Read after the load, so this is the array the plug-in left on the controller.
            SkinDef[] skins = model.GetComponent<ModelSkinController>().skins;
            SkinDef bowtie = skins[1];
            Renderer third = model.GetComponentsInChildren<Renderer>(true)[2];

            Assert.Equal(new[] { defaultSkin, bowtie }, skins);
            // The catalog entry and the controller must hold one array, not two copies.
            Assert.Same(skins, BodyCatalog.skins[1]);
            Assert.Equal("AcridBowtieSkin", bowtie.name);
            Assert.Equal(new[] { defaultSkin }, bowtie.baseSkins);
            Assert.Same(third, bowtie.rendererInfos[0].renderer);
            Assert.Equal("Hopoo Games/Deferred/Standard", bowtie.rendererInfos[0].defaultMaterial.shader.name);
            Assert.Same(third, bowtie.meshReplacements[0].renderer);
            Assert.Equal("CrocoMesh", bowtie.meshReplacements[0].mesh.name);
            // Per the stub's Awake, an instance created with unset fields throws.
            Assert.Throws<NullReferenceException>(() => ScriptableObject.CreateInstance<SkinDef>());
        }

        [Fact]
        public void LanguageReadsBowtieAfterEachLoad()
        {
            Language language = new Language();
            language.LoadStrings();
            // Loading twice checks that the bowtie string survives the Clear in every load, not
            // only the first.
            language.LoadStrings();

            Assert.Equal("Bowtie", language.GetLocalizedStringByToken("LANRONOR_SKIN_ACRIDBOWTIESKIN_NAME"));
        }

        [Fact]
        public void ReportsFailingFieldWhenControllerHasNoSkins()
        {
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            // Only the catalog load is captured, and restoring stdout afterwards keeps later test
            // output on the console.
            Console.SetOut(output);
            // An empty skins array is the failing input, and the plug-in must log the failure
            // rather than throw, since the asserts read the captured text.
            LoadCrocoModel(new SkinDef[0]);
            Console.SetOut(stdout);

            Assert.Contains("Failed to add \"AcridBowtieSkin\" skin to \"CrocoBody\"", output.ToString());
            Assert.Contains("Field causing issue: Base Skins", output.ToString());
            Assert.Contains("IndexOutOfRangeException", output.ToString());
        }
    }
}
