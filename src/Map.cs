/*
 * Holds the serialized map view references, a bottom margin and a static list of panel configs;
 * Update is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Map : MonoBehaviour
{
    [SerializeField] RectTransform scrollContent;
    [SerializeField] RectTransform distantView;
    [SerializeField] RectTransform closeView;
    [SerializeField] RectTransform gridView;

    static readonly float BOTTOM_MARGIN = 30f;

    static readonly List<MapPanelConfig> mapPanelConfigs = new List<MapPanelConfig>
    {
        new MapPanelConfig { height = 1000f, gradation = new List<string> { "2b8b6b" , "d1c266", "f85808" } },
    };

    /// <summary>
    /// Each panel has a height and a list of hex colour strings for its gradation.
    /// </summary>
    public struct MapPanelConfig
    {
        public float height;
        public List<string> gradation;
    }

    void Update()
    {
    }
}
