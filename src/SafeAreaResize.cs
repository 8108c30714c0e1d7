/*
 * Fits the content's anchors to the screen safe area, and recomputes them only when
 * Screen.safeArea changes.
 */
using UnityEngine;

public class SafeAreaResize : MonoBehaviour
{
	[SerializeField]
	private RectTransform safeAreaContent;

	private Rect m_SafeArea;

	// Update is called once per frame
	void Update()
	{
		Rect safeArea = Screen.safeArea;
		if (safeArea == m_SafeArea)
		{
			return;
		}
		Vector2 anchorMin = safeArea.position;
		Vector2 anchorMax = safeArea.position + safeArea.size;
		// This converts pixels to anchors: on a 1000x2000 screen with a safe area from y 100 and
		// height 1800, the anchors run from 0.05 to 0.95.
		anchorMin.x = safeArea.position.x / Screen.width;
		anchorMin.y = safeArea.position.y / Screen.height;
		anchorMax.x = anchorMax.x / Screen.width;
		anchorMax.y = anchorMax.y / Screen.height;
		safeAreaContent.anchorMin = anchorMin;
		safeAreaContent.anchorMax = anchorMax;
		m_SafeArea = safeArea;
	}
}
