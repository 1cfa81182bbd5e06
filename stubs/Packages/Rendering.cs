// Stand-in for URP post-processing (UnityEngine.Rendering, UnityEngine.Rendering.Universal): Volume, VolumeProfile.TryGet,
// and the Vignette, MotionBlur and DepthOfField overrides with their active flag.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
            {
                if (c is T found)
                {
                    component = found;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }
}

namespace UnityEngine.Rendering.Universal
{
    /// <summary>
    /// These overrides are empty here and carry only the active flag, without any of URP's
    /// settings.
    /// </summary>
    public class Vignette : VolumeComponent
    {
    }

    public class MotionBlur : VolumeComponent
    {
    }

    public class DepthOfField : VolumeComponent
    {
    }
}
