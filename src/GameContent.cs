/*
 * Holds references to the scene's game components so logic classes can reach them all through one
 * object. The serialized fields are assigned in the inspector. The others are filled at runtime;
 * for example, GameLogicContinuous.Reset creates the stage object and stores its StageContinuous.
 */
using UnityEngine;

public class GameContent : MonoBehaviour
{
  [SerializeField]
  public CameraControl camaraControl = null;
  [SerializeField]
  public ResultControl resultControl = null;
  [SerializeField]
  public Hud hud = null;
  [SerializeField]
  public PlayerTrail playerTrail = null;
  [SerializeField]
  public IdleUI idleUI = null;
  [SerializeField]
  public Shop shop = null;
  [SerializeField]
  public UnlockPopup unlockPopup = null;
  [SerializeField]
  public StageBuilder stageBuilder = null;
  [SerializeField]
  public InputManager inputManager = null;
  [SerializeField]
  public ParticleSystem resultParticle = null;
  [SerializeField]
  public ShopB shopB = null;

  public Stage stage = null;
  public StageContinuous stageContinuous = null;
  public ParticleSystem goalParticle = null;
  public PlayerControl playerControl = null;
  public DebugUI debugUI = null;
  public DebugUIOnGame debugUIOnGame = null;
}
