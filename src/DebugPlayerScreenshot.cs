/*
 * For each achievement item id, one per frame, shows the matching player model and saves a screen
 * capture of it as a PNG named after that id. Update takes the next id, hides all four models and
 * shows one: ids below 200 use player1 and 200 to 299 use player2, both with a material loaded
 * from Resources; 300 to 399 use player3 and the rest player4. The bToTake flag passes control
 * between the two methods. Update stops after staging one model, and OnPostRender writes that
 * frame's file before clearing the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class DebugPlayerScreenshot : MonoBehaviour
{
  [SerializeField]
  private GameObject player1 = null;
  [SerializeField]
  private GameObject player2 = null;
  [SerializeField]
  private GameObject player3 = null;
  [SerializeField]
  private GameObject player4 = null;
  /// <summary>
  /// While true, Update takes no new id, so each staged model is captured before the next replaces
  /// it.
  /// </summary>
  private bool bToTake = false;
  private int ballId = 0;
  /// <summary>
  /// Queue of ids, filled once in Start and consumed from the front.
  /// </summary>
  private List<int> ids = new List<int> ();

  private void Start ()
  {
    foreach (var data in Constant.GetAchievementDataList ())
    {
      ids.Add (data.itemId);
    }
  }

  private void Update ()
  {
    if (bToTake)
    {
      return;
    }
    if (ids.Count <= 0)
    {
      return;
    }
    ballId = ids[0];
    ids.RemoveAt (0);

    player1.SetActive (false);
    player2.SetActive (false);
    player3.SetActive (false);
    player4.SetActive (false);

    if (ballId < 300)
    {
      player1.SetActive (ballId < 200);
      player2.SetActive (ballId >= 200);

      // For example, id 250 picks player2 and loads "Player/Player250" onto each of its
      // MeshRenderers.
      var player = ballId >= 200 ? player2 : player1;
      var mat = (Material)Resources.Load (string.Format ("Player/Player{0}", ballId));
      foreach (var mesh in player.GetComponentsInChildren<MeshRenderer> ())
      {
        mesh.material = mat;
      }
    } else if (ballId < 400)
    {
      player3.SetActive (true);
    } else
    {
      player4.SetActive (true);
    }

    System.Threading.Thread.Sleep (100);
    bToTake = true;
  }

  private void OnPostRender ()
  {
    if (!bToTake)
    {
      return;
    }

    //キャプチャ画像を作成
    Texture2D tex = new Texture2D (Screen.width, Screen.height);
    // ReadPixels reads the current render target, which in OnPostRender holds the frame just
    // drawn.
    tex.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
    tex.Apply ();

    //キャプチャ画像をPNGでエンコードする
    byte[] bytes = tex.EncodeToPNG ();

    //不要になったので削除
    Destroy (tex);

    //出力ファイルパスを作成
    string path = Application.dataPath + "/Resources/UI/Ball/" + this.ballId + ".png";
    File.WriteAllBytes (path, bytes);
    bToTake = false;
  }
}
