// Stand-in for the camera image effects the game sets: Unity Standard Assets' MotionBlur and the
// "Colorful" effects (CC_*, global namespace). Nothing is rendered; each component keeps its
// settings, with the packages' defaults.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : MonoBehaviour
    {
        public float blurAmount = 0.8f;
        public bool extraBlur;
    }
}

public class CC_RadialBlur : MonoBehaviour
{
    public float amount = 0.1f;
    public int quality = 1;
    public Vector2 center = new Vector2(0.5f, 0.5f);
}

public class CC_Grayscale : MonoBehaviour
{
    public float redLuminance = 0.299f;
    public float greenLuminance = 0.587f;
    public float blueLuminance = 0.114f;
    public float amount = 1f;
}

public class CC_BrightnessContrastGamma : MonoBehaviour
{
    public float redCoeff = 0.5f;
    public float greenCoeff = 0.5f;
    public float blueCoeff = 0.5f;
    public float brightness;
    public float contrast;
    public float gamma = 1f;
}

public class CC_ChannelMixer : MonoBehaviour
{
    public float constantR;
    public float constantG;
    public float constantB;
}
