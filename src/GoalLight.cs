/*
 * Animates a child volumetric beam. From Start, the inside alpha loops from 0.1 to 1 and back
 * every 1.5 s, forever. PlayGoalAnimation replaces that loop with a 1.6 s one-shot that fades the
 * beam while widening and raising it. OnDestroy kills whichever tween is current.
 */
using DG.Tweening;
using UnityEngine;
using VLB;

public class GoalLight : MonoBehaviour
{
    VolumetricLightBeam lightBeam;
    Tweener tweener;

    void Start()
    {
        lightBeam = GetComponentInChildren<VolumetricLightBeam>();

        tweener = DOVirtual.Float(0.1f, 1f, 1.5f, (value) =>
        {
            lightBeam.alphaInside = value;
            lightBeam.UpdateAfterManualPropertyChange();
        }).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    void OnDestroy()
    {
        tweener.Kill();
    }

    public void PlayGoalAnimation()
    {
        tweener.Kill();

        float prev = 1f;
        lightBeam.coneRadiusStart = 0;

        tweener = DOVirtual.Float(1f, 0f, 1.6f, (value) =>
        {
            // Only the change since the last callback is applied. Over the whole tween, fadeEnd
            // therefore grows by 20, spotAngle by 180, and the beam rises 2.5 units.
            float diff = prev - value;
            prev = value;

            var color = lightBeam.color;
            color.a = value;
            lightBeam.color = color;

            lightBeam.fadeEnd += diff * 20;

            lightBeam.spotAngle += diff * 90 * 2;

            var p = lightBeam.transform.position;
            p.y += diff * 2.5f;
            lightBeam.transform.position = p;

            lightBeam.UpdateAfterManualPropertyChange();
        }).SetEase(Ease.Linear);
    }
}
