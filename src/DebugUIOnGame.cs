/*
 * Keeps a UI marker on the player ball's screen position once ShowPlayerMalker is called. Setup
 * must supply the GameContent first, because LateUpdate then reads its playerControl every frame.
 */
using UnityEngine;

public class DebugUIOnGame : MonoBehaviour
{
  private GameContent gameContent = null;

  [SerializeField]
  private RectTransform ballMarker = null;

  private bool bPlayerMalker = false;

  public void Start ()
  {
    ballMarker.gameObject.SetActive(false);
  }

  public void Setup (GameContent gameContent)
  {
    this.gameContent = gameContent;
  }

  public void ShowPlayerMalker ()
  {
    ballMarker.gameObject.SetActive(true);
    this.bPlayerMalker = true;
  }

  void LateUpdate ()
  {
    if (this.bPlayerMalker)
    {
      var pos = RectTransformUtility.WorldToScreenPoint (Camera.main, gameContent.playerControl.gameObject.transform.position);
      ballMarker.position = pos;
    }
  }
}
