// Stand-in for the light-beam renderer plug-in (VLB.VolumetricLightBeam). Not the plug-in: a plain
// component that holds the beam's properties; nothing is rendered.
using UnityEngine;

namespace VLB
{
    public class VolumetricLightBeam : MonoBehaviour
    {
        public float alphaInside = 1f;
        public float coneRadiusStart = 0.1f;
        public Color color = Color.white;
        public float fadeEnd = 3f;
        public float spotAngle = 35f;
        public void UpdateAfterManualPropertyChange() { }
    }
}
