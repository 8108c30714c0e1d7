/*
 * Keeps a trail object just below the player and eases the trail's lifetime so its length stays
 * near DISTANCE. Setup must be called first, and until then Update does nothing.
 */
using UnityEngine;

public class PlayerTrail : MonoBehaviour
{
	private const float TIME = 1.0f;
	private const float DISTANCE = 5.0f;
	private const float SMOOTH_SPEED_UP = 3f;
	private const float SMOOTH_SPEED_DOWN = 0.8f;

	private GameObject m_Player;
	private TrailRenderer m_TrailRenderer;
	private Rigidbody m_PlayerRigidbody;
	private readonly Vector3 m_Offset = new Vector3(0, -0.35f, 0);

	public void Setup(GameObject player)
	{
		// プレイヤーを取得.
		m_Player = player;
		m_PlayerRigidbody = m_Player.GetComponent<Rigidbody>();
		m_TrailRenderer = GetComponent<TrailRenderer>();
		// 座標を初期化.
		transform.position = m_Player.transform.position + m_Offset;
		m_TrailRenderer.Clear();
		m_TrailRenderer.time = 0.0f;
	}

	// Update is called once per frame
	void Update()
	{
		if (m_Player == null)
		{
			return;
		}

		transform.position = m_Player.transform.position + m_Offset;

		// プレイヤーの速度.
		float speed = m_PlayerRigidbody.velocity.magnitude;
		// The floor keeps the division finite when the player stops.
		if (speed <= 0.1f)
		{
			speed = 0.1f;
		}

		// This is the lifetime for a 5-unit trail: speed 10 gives 0.5 s, while speed 2 gives 2.5
		// s, which exceeds TIME, so the lifetime eases toward 1 s instead, at a slower rate than
		// when shortening.
		float time = DISTANCE / speed;
		if (time < TIME)
		{
			time = Mathf.Lerp(m_TrailRenderer.time, time, Time.deltaTime * SMOOTH_SPEED_UP);
		}
		else
		{
			time = Mathf.Lerp(m_TrailRenderer.time, TIME, Time.deltaTime * SMOOTH_SPEED_DOWN);
		}
		m_TrailRenderer.time = Mathf.Clamp(time, 0.01f, TIME);
	}
}
