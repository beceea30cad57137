// Stand-in for Unity's Post Processing package (UnityEngine.Rendering.PostProcessing): a volume
// whose profile holds settings that nothing renders.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }

    /// <summary>
    /// The profile is a plain class in this stub, unlike the package, where it is a
    /// ScriptableObject asset.
    /// </summary>
    public class PostProcessProfile
    {
        public readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T GetSetting<T>() where T : PostProcessEffectSettings => settings.OfType<T>().FirstOrDefault();
    }

    public class PostProcessEffectSettings
    {
    }

    public class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class FloatParameter
    {
        public float value;
    }
}
