/*
 * Plays a looping rolling sound whose volume follows the horizontal speed recorded in FixedUpdate
 * and whose pan follows screen position, and fires haptics on sharp velocity changes. FixedUpdate
 * writes m_LastVelocity each physics step and Update reads it. Play and Stop switch the sound and
 * haptics together, and Reset returns to the pose captured in Awake.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
	// 転がり音.
	public AudioClip rollingClip;
	// 衝突音.
	public AudioClip hitClip;

	// 転がり音.
	private AudioSource rollingSound;

	private Rigidbody rBody;

	private float screenCenter;

	private float m_Impact;
	private float m_Magnitude;
	private readonly static float INTERVAL = 0.1f;
	private float m_Interval;
	private bool m_bHaptic;
	private Vector3 m_InitialPosition;
	private Quaternion m_InitialRotation;
	private Vector3 m_LastVelocity;
	private float m_Volume;

	void Awake()
	{
		m_InitialPosition = transform.position;
		m_InitialRotation = transform.rotation;
	}

	// Use this for initialization.
	void Start()
	{
		// サウンド.
		rollingSound = gameObject.AddComponent<AudioSource>();
		rollingSound.loop = true;
		rollingSound.playOnAwake = false;
		rollingSound.clip = rollingClip;
		rBody = GetComponent<Rigidbody>();
		// スクリーンの中心.
		screenCenter = Screen.width / 2f;

		// サウンドは再生可能.
		rollingSound.enabled = true;
		m_bHaptic = true;
	}

	public void PauseHaptic()
	{
		m_bHaptic = false;
	}

	public void ResumeHaptic()
	{
		m_bHaptic = true;
	}

	public void Reset()
	{
		transform.position = m_InitialPosition;
		transform.rotation = m_InitialRotation;
		m_bHaptic = true;
	}

	public void SetSeEnabled(bool enabled)
	{
		if (rollingSound == null)
		{
			return;
		}

		rollingSound.enabled = enabled;
	}

	public void Play()
	{
		if (rollingSound != null && rollingSound.enabled)
		{
			rollingSound.Play();
		}

		ResumeHaptic();
	}

	public void Stop()
	{
		if (rollingSound != null && rollingSound.enabled)
		{
			rollingSound.Stop();
		}

		PauseHaptic();
	}

	public void SetVolume(float volume)
	{
		if (rollingSound != null)
		{
			// Update overwrites the volume every frame once the sound exists, so this value only
			// lasts until the next frame.
			rollingSound.volume = volume;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (rollingSound == null)
		{
			return;
		}
		// スクリーン座標の取得.
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
		// パンを決める.
		float pan = (screenPoint.x - screenCenter) / screenCenter;

		if (isGrounded())
		{
			// 回転加速度.
			Vector3 velocity = m_LastVelocity;
			velocity.y = 0;
			// A horizontal speed of 10 gives volume 0.5, and 20 or more gives full volume.
			rollingSound.volume = Mathf.Clamp01(velocity.magnitude / 20.0f);
		}
		else
		{
			rollingSound.volume = 0;
		}

		// Pan maps screen x to -1..1: with a width of 1080 the center is 540, so an object at x
		// 810 gives (810 - 540) / 540 = 0.5.
		rollingSound.panStereo = pan;
	}

	void FixedUpdate()
	{
		// This is the velocity change per second: a change of 12 over a 0.02 s step gives 600,
		// which is enough for a light pulse.
		var accel = (rBody.velocity - m_LastVelocity) / Time.fixedDeltaTime;
		m_LastVelocity = rBody.velocity;
		m_Magnitude = accel.magnitude;

		if (m_bHaptic && m_Interval <= 0)
		{
			if (m_Magnitude >= 600)
			{
				HapticManager.Play(HapticManager.Type.Light);
				m_Interval = INTERVAL;
			}
			else if (m_Magnitude >= 300)
			{
				HapticManager.Play(HapticManager.Type.Select);
				m_Interval = INTERVAL;
			}
		}

		// The interval starts counting down in the same step it is set, so pulses are spaced about
		// 0.1 s apart.
		if (m_Interval > 0)
		{
			m_Interval -= Time.fixedDeltaTime;
		}
	}

	bool isGrounded()
	{
		// The player counts as grounded when any collider lies within 2 units straight below the
		// transform's position.
		return Physics.Raycast(transform.position, -Vector3.up, 2);
	}

	public void ShowMesh()
	{
		GetComponent<MeshRenderer>().enabled = true;
	}

	public void HideMesh()
	{
		GetComponent<MeshRenderer>().enabled = false;
	}
}
