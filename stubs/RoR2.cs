// Stand-in for the game's types that the plug-in uses.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public enum BodyIndex
    {
    }

    public class ResourceAvailability
    {
        private readonly List<Action> callbacks = new List<Action>();

        /// <summary>
        /// Unlike the game's ResourceAvailability, which runs a callback at once if already
        /// available, this stub only stores it until the next MakeAvailable.
        /// </summary>
        public void CallWhenAvailable(Action callback)
        {
            callbacks.Add(callback);
        }

        // The callbacks stay, so each new catalog runs them all again.
        public void MakeAvailable()
        {
            callbacks.ForEach(callback => callback());
        }
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs;

        public static ResourceAvailability availability = new ResourceAvailability();

        public static SkinDef[][] skins;

        public static GameObject FindBodyPrefab(string bodyName)
        {
            return Array.Find(bodyPrefabs, prefab => prefab.name == bodyName);
        }

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab)
        {
            return (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);
        }

        // For the host's part: each body's skins are taken from its model.
        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
            skins = Array.ConvertAll(newBodyPrefabs, prefab => prefab.GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<ModelSkinController>().skins);
            availability.MakeAvailable();
        }
    }

    public class Language
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        // Loads the table anew.
        public void LoadStrings()
        {
            strings.Clear();
        }

        public void SetStringByToken(string token, string localizedString)
        {
            strings[token] = localizedString;
        }

        public string GetLocalizedStringByToken(string token)
        {
            return strings.TryGetValue(token, out string localizedString) ? localizedString : token;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class UnlockableDef : ScriptableObject
    {
    }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        // As the game's does, Awake reads these fields, so it fails while they are unset.
        private void Awake()
        {
            _ = rendererInfos.Length + baseSkins.Length;
        }

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }
    }
}
