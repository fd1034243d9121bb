// The host's part, on the stand-ins in stubs/: loads the plug-in as BepInEx does, then acts as the game.
using System;
using AcridBowtie;
using RoR2;
using UnityEngine;

// The plug-in is added before SetBodyPrefabs because that call runs only the callbacks already
// registered with BodyCatalog.availability, and later ones wait for another call.
new GameObject("BepInEx_Manager").AddComponent<AcridBowtiePlugin>();

GameObject model = new GameObject("mdlCroco");
for (int i = 0; i < 3; i++)
{
    model.AddComponent<Renderer>().name = "Renderer" + i;
}
model.AddComponent<ModelSkinController>().skins = new[] { new SkinDef { name = "skinCrocoDefault", nameToken = "CROCO_SKIN_DEFAULT_NAME" } };
GameObject prefab = new GameObject("CrocoBody");
prefab.AddComponent<ModelLocator>().modelTransform = model.transform;
BodyCatalog.SetBodyPrefabs(new[] { prefab });
Language language = new Language();
// LoadStrings empties the stub's table, and a token with no string prints as the token itself.
language.LoadStrings();

SkinDef bowtie = null;
// The loop leaves bowtie set to the body's last skin.
foreach (SkinDef skin in BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(prefab)])
{
    Console.WriteLine($"{skin.name}: {language.GetLocalizedStringByToken(skin.nameToken)}");
    bowtie = skin;
}
// If nothing was appended, bowtie is the default skin, whose rendererInfos is null, so this line
// throws.
CharacterModel.RendererInfo info = bowtie.rendererInfos[0];
Console.WriteLine($"{info.renderer.name}: {info.defaultMaterial.name}, {info.defaultMaterial.shader.name}, {bowtie.meshReplacements[0].mesh.name}");
