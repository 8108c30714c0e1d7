using UnityEngine;

public class SafeAreaResize : MonoBehaviour
{
	[SerializeField]
	private RectTransform safeAreaContent;

	private Rect m_SafeArea;

	// Update is called once per frame
	void Update()
	{
		// Anchors are only recalculated when the safe area changes, such as after a rotation.
		Rect safeArea = Screen.safeArea;
		if (safeArea == m_SafeArea)
		{
			return;
		}
		Vector2 pos = safeArea.position;
		// Holds the top-right corner; both corners are then scaled to 0..1 anchors for the
		// content.
		Vector2 size = safeArea.position + safeArea.size;
		pos.x = safeArea.position.x / Screen.width;
		pos.y = safeArea.position.y / Screen.height;
		size.x = size.x / Screen.width;
		size.y = size.y / Screen.height;
		safeAreaContent.anchorMin = pos;
		safeAreaContent.anchorMax = size;
		m_SafeArea = safeArea;
	}
}
