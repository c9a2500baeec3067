// Stand-in for Unity's assets and the components that show them: Resources reads the game's Resources
// folder as copied next to the binaries (.json/.txt as TextAsset, .prefab as an empty GameObject, .png as a
// Texture2D named after the file, .wav/.ogg as an AudioClip); nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly (string Extension, Type Type)[] kinds =
        {
            (".json", typeof(TextAsset)), (".txt", typeof(TextAsset)), (".prefab", typeof(GameObject)),
            (".png", typeof(Texture2D)), (".wav", typeof(AudioClip)), (".ogg", typeof(AudioClip)),
        };

        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>The asset at path of that type, the same object on every load, or null when there is none.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var kind in kinds)
            {
                string file = Path.Combine(Folder, path + kind.Extension);
                if (!systemTypeInstance.IsAssignableFrom(kind.Type) || !File.Exists(file))
                    continue;
                if (!loaded.TryGetValue(file, out Object asset))
                {
                    asset = create(kind.Type, file);
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    loaded[file] = asset;
                }
                return asset;
            }
            return null;
        }

        private static Object create(Type type, string file)
        {
            if (type == typeof(TextAsset))
                return new TextAsset(File.ReadAllText(file));
            if (type == typeof(GameObject))
                return new GameObject(string.Empty, false, true) { isAsset = true };
            return (Object)Activator.CreateInstance(type);
        }

        public static void UnloadUnusedAssets()
        {
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        private Material ownMaterial;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return ownMaterial ?? (ownMaterial = new Material()); }
            set { ownMaterial = value; }
        }
    }

    public class TrailRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
    }

    public class Animation : Behaviour
    {
        private string playing;

        /// <summary>Plays the named clip; the last one played stays current.</summary>
        public bool Play(string animation)
        {
            playing = animation;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return playing == name;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        /// <summary>Plays the clip; nothing is heard here.</summary>
        public void Play()
        {
        }
    }
}
