/*
 * Stores a level and callback from Setup; OnGridClick reports that level to the callback, or does
 * nothing before Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class Map2Grid : MonoBehaviour
{
    private Action<int> m_OnClick;
    private int m_Level;

    public void Setup(int level, Action<int> onClick)
    {
        m_Level = level;
        m_OnClick = onClick;
    }
    public void OnGridClick()
    {
        m_OnClick?.Invoke(m_Level);
    }
}
