/*
 * Saves one screenshot per environment, with Update and OnPostRender taking turns through bToTake.
 * Update takes the next environment itemId, applies the material "Environment" plus that id to
 * m_Shape, and shows m_Envs[m_Index], or the skybox when that slot is null. OnPostRender then
 * writes the screen as a PNG named after the id, advances m_Index and clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;

public class DebugEnvironmentScreenshot : MonoBehaviour
{
	[SerializeField]
	private StageShape m_Shape;

	[SerializeField]
	private GameObject[] m_Envs;

	[SerializeField]
	private Material m_SkyboxMaterial;

	private Skybox m_Skybox;
	private Camera m_Camera;

	private bool bToTake;

	private int m_Id;
	private int m_Index;

	private List<int> ids = new List<int>();

	private void Start()
	{
		m_Skybox = GetComponent<Skybox>();
		m_Camera = GetComponent<Camera>();

		// Environment only
		var list = Constant.GetAchievementDataList().Where(m => m.rewardType == Constant.AchievementRewardType.Environment).ToList();
		foreach (var m in list)
		{
			ids.Add(m.itemId);
		}
	}

	private void Update()
	{
		if (bToTake)
		{
			return;
		}

		if (ids.Count <= 0)
		{
			return;
		}

        m_Id = ids[0];
        ids.RemoveAt(0);

		string name = "Environment" + m_Id;
		m_Shape.SetMaterial(name);

		foreach (var env in m_Envs)
		{
			if (env != null)
			{
				env.SetActive(false);
			}
		}

		var go = m_Envs[m_Index];
		if (go == null)
		{
			// スカイボックス
			m_Camera.clearFlags = CameraClearFlags.Skybox;
			m_Skybox.material = m_SkyboxMaterial;
		}
		else
		{
			m_Camera.clearFlags = CameraClearFlags.SolidColor;
			m_Camera.backgroundColor = Color.black;
			go.SetActive(true);
		}

		// Blocks the main thread for one full second before the capture is flagged.
		Thread.Sleep(1000);

		bToTake = true;
	}

	private void OnPostRender()
	{
		if (bToTake == false)
		{
			return;
		}

		var screen = new Texture2D(Screen.width, Screen.height);
		screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screen.Apply();

		var png = screen.EncodeToPNG();
		Destroy(screen);

		string path = Application.dataPath + "/Resources/UI/Environment/" + m_Id + ".png";

		File.WriteAllBytes(path, png);

		m_Index++;

		bToTake = false;
	}
}
