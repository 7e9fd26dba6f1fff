/*
 * Places the game camera after each frame's updates according to a CameraState: menu and free
 * leave it alone, look-at turns it toward the player, pursuit blends between a near and a far
 * pose, and other states follow the player's z through offset fields. The switch methods and the
 * start cinematic tween those offsets, field of view and rotation with one DOTween sequence at a
 * time. Lane changes from the player's CurrentLane stream tween the x offset after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using SynoNix;
using UnityEngine;
using UniRx;
using DG.Tweening;

public class FollowCamera : MonoBehaviour
{
  /// <summary>
  /// NearlyPosition, NearlyRotation and FovNear make up the pose used when the pursuer is level
  /// with the player; PositionX, PositionY, OffsetZ, FarRotation and FovFar make up the far pose.
  /// Only NearlyPosition.z is added to the player's position.
  /// </summary>
  [System.Serializable]
  public struct PursuitCameraSettings
  {
    public float PositionX;
    public float PositionY;
    public float OffsetZ;
    public Vector3 NearlyPosition;
    public Vector3 NearlyRotation;
    public Vector3 FarRotation;
    public float FovNear;
    public float FovFar;
  }

  [Header("Fly")]
  [SerializeField]
  private float flyHeight = 4f;

  [Header("Follow")]
  [SerializeField]
  private AnimationCurve outMenuCurve;
  [SerializeField]
  private float switchPositionTimeAfterMenu = 1f;
  [SerializeField]
  private float switchPositionTime = 1f;
  [SerializeField]
  private float changeLaneTimeFollow = 0.4f;
  [SerializeField]
  private float gapXFollow = 1.0f;
  [SerializeField]
  private float changeLaneDelayFollow;
  [SerializeField]
  private float laneChangeTimeMultiplierMaxSpeed = 0.5f;

  [Header("FOV")]
  [SerializeField]
  private float    fovMenu = 70;
  [SerializeField]
  private float    fovFly = 30;

  [Header("PursuerDistance")]
  [SerializeField]
  private float pursuerStartOffSetZ = 8.0f;

  [Header("LookAt")]
  [SerializeField]
  private float     speedLookAt = 1.0f;
  [SerializeField]
  private float     heightToLook = 1.0f;

  [Header("ScreenShake")]
  [SerializeField]
  private float screenShakeStrengthFly = 0.2f;

  /// <summary>
  /// currentOffSetX and currentOffSetY are used as world x and y and are not added to the player's
  /// position; only currentOffSetZ is added to the player's z.
  /// </summary>
  private float               currentOffSetX, currentOffSetZ; //offset of the camera from the player
  private float               currentOffSetY;
  private System.IDisposable  pursuerIsRunningSubscription;
  private Tweener             changeLaneTweener;
  private Tweener             lookAtTweener;
  private bool                canChangeLane = true;
  /// <summary>
  /// Camera x for lanes -1, 0 and 1, indexed by lane plus one.
  /// </summary>
  private float[]             xPositionsFollow;
  private CameraState         currentCameraState;
  private Camera              camera;
  private float               currentScreenShakeFly;
  /// <summary>
  /// Each switch kills this sequence before building a new one, so only one set of offset tweens
  /// runs at a time.
  /// </summary>
  private Sequence            switchPositionSequence;

  public static FollowCamera  Instance
  {
    get;
    private set;
  }

  #region Initialize
  void Awake()
  {
    Instance = this;

    camera = GetComponent<Camera>();
  }

  void Start()
  {
    camera.farClipPlane = GameManager.Instance.CurrentPerformanceData.CameraFarPlane;

    var gap = OptionsManager.Instance.Data.LaneSize;
    // With a LaneSize of 2 and a gapXFollow of 1, this gives -3, 0 and 3, so the camera swings
    // wider than the lanes.
    xPositionsFollow    = new float[] { -gap - gapXFollow, 0.0f, gap + gapXFollow };

    // Each lane change starts a ChangeLane coroutine that waits changeLaneDelayFollow seconds
    // before tweening.
    MainPlayer.Instance.Movement.CurrentLane.Subscribe((lane) =>
    {
      StartCoroutine(ChangeLane(changeLaneDelayFollow));
    });

    // Without a PursuerManager these callbacks are not registered, and SwitchToPursuit has no
    // other caller.
    if (PursuerManager.Instance != null)
      PursuerManager.Instance.RegisterActions(null, SwitchToPursuit, OnPursuerDied);
  }
  #endregion

  #region Update

  void LateUpdate()
  {
    if (currentCameraState == CameraState.Menu || currentCameraState == CameraState.Free)
      return;

    // In the pursuit state with no current pursuer, control falls through to the follow logic
    // below.
    if (currentCameraState == CameraState.Pursuit && PursuerManager.Instance.CurrentPursuer.Value != null)
    {
      PursuitUpdate();

      return;
    }

    if (currentCameraState == CameraState.LookAt)
    {
      transform.LookAt(MainPlayer.Instance.transform);

      return;
    }

    // While the player is reviving, the player's own x overwrites the lane offset every frame, and
    // that value becomes the starting point once reviving ends.
    if (MainPlayer.Instance.Movement.IsReviving)
    {
      currentOffSetX = MainPlayer.Instance.transform.position.x;
      transform.position = new Vector3(currentOffSetX, currentOffSetY, MainPlayer.Instance.transform.position.z + currentOffSetZ);
      return;
    }

    // When the level's FixedOffsetX is set, the camera tracks the player's x directly; otherwise
    // it uses the tweened lane offset.
    var targetOffsetX = TileManager.Instance.CurrentLevelData.Camera.FixedOffsetX ? MainPlayer.Instance.transform.position.x : currentOffSetX;

    transform.position = new Vector3(targetOffsetX, currentOffSetY, MainPlayer.Instance.transform.position.z + currentOffSetZ);
  }
  #endregion

  #region Public Methods

  /// <summary>
  /// Captures the current menu pose as offsets (a camera z of -5 with the player at z 0 gives a
  /// currentOffSetZ of -5) and enters Follow at once, so LateUpdate moves the camera while the
  /// tweens run. On completion, SwitchToFollow runs and then the callback, which must not be null
  /// and runs even if SwitchToFollow returns early on death.
  /// </summary>
  public void PlayStartCinematic(System.Action on_end_cinematic_action)
  {
    currentOffSetX = 0;
    currentOffSetZ = transform.position.z - MainPlayer.Instance.transform.position.z;
    currentOffSetY = transform.position.y;

    currentCameraState = CameraState.Follow;
    transform.DOKill();
    switchPositionSequence = DOTween.Sequence().Append(DOTween.To(() => currentOffSetY, x => currentOffSetY = x, TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.y, switchPositionTimeAfterMenu).SetEase(outMenuCurve))
                                                .Join(DOTween.To(() => currentOffSetZ, x => currentOffSetZ = x, TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.z, switchPositionTimeAfterMenu).SetEase(outMenuCurve))
                                                .Join(DOTween.To(() => camera.fieldOfView, x => camera.fieldOfView = x, TileManager.Instance.CurrentLevelData.Camera.FOV, switchPositionTimeAfterMenu).SetEase(outMenuCurve))
                                                .Join(DOTween.To(() => currentScreenShakeFly, x => currentScreenShakeFly = x, 0f, switchPositionTimeAfterMenu).SetEase(outMenuCurve))
                                                .Join(transform.DORotate(TileManager.Instance.CurrentLevelData.Camera.RotationFollow, switchPositionTimeAfterMenu))
                                                .OnComplete(() => 
                                                { 
                                                  SwitchToFollow(); 

                                                  on_end_cinematic_action();
                                                })
                                                .Play();
  }

  public void GoToCurrentLane()
  {
    // Blocked during pursuit, because SwitchToPursuit clears canChangeLane until a switch to
    // follow or fly sets it again.
    if (!canChangeLane)
      return;

    int currentPlayerLane         = MainPlayer.Instance.Movement.CurrentLane.Value;

    // Killing the running tween lets a quick second lane change start from the current, half-moved
    // offset.
    if (changeLaneTweener != null)
      changeLaneTweener.Kill();

    // The lane value must be -1, 0 or 1, since it indexes xPositionsFollow after one is added; any
    // other value throws.
    changeLaneTweener = DOTween.To(() => currentOffSetX, x => currentOffSetX = x, xPositionsFollow[currentPlayerLane + 1], changeLaneTimeFollow * MainPlayer.Instance.Movement.GetLerpedValueBySpeedRatio(laneChangeTimeMultiplierMaxSpeed)).SetEase(Ease.InOutSine);
  }

  public void ResetLane()
  {
    if (changeLaneTweener != null)
      changeLaneTweener.Kill();

    currentOffSetX = xPositionsFollow[1];
    transform.SetLocalX(xPositionsFollow[1]);
  }

  public void LookAtPlayer(TweenCallback completed_callback = null, float? tween_duration = null)
  {
    // Works out a target point from the camera: with the camera at the follow offset (0, 3, -5)
    // from a player at the origin facing +z and a heightToLook of 1, the point is (0, 3, -5) - (0,
    // 0, -5) - (0, 2, 0) = (0, 1, 0).
    var posLookAt = transform.position - MainPlayer.Instance.transform.forward * TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.z - Vector3.up * (TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.y - heightToLook);
    float duration = tween_duration.HasValue ? tween_duration.Value : speedLookAt;

    LookAt(posLookAt, duration, completed_callback);
  }

  public void LookAt(Vector3 towards, float duration, TweenCallback completed_callback = null)
  {
    // A new call stops the previous look-at tween without firing that tween's callback.
    if (lookAtTweener != null)
      lookAtTweener.Kill();

    lookAtTweener = transform.DOLookAt(towards, duration).OnComplete(completed_callback);
  }

  public void GoToMenuState(Transform position)
  {
    SwitchToMenu(position);
  }

  public void SwitchToFree()
  {
    currentCameraState = CameraState.Free;
  }

  public void TeleportBehindPlayer()
  {
    transform.DOKill();
    // A running switch is completed at once, so its tweens stop and its state change still happens.
    if (switchPositionSequence != null)
      switchPositionSequence.Kill(true);

    // Snaps offsets, field of view, position and rotation to the level's follow values and keeps
    // the current x.
    if (currentCameraState == CameraState.Follow)
    {
      currentOffSetY = TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.y;
      currentOffSetZ = TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.z;

      camera.fieldOfView = TileManager.Instance.CurrentLevelData.Camera.FOV;

      transform.position = new Vector3(transform.position.x, TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.y, MainPlayer.Instance.transform.position.z + TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.z);
      transform.rotation = Quaternion.Euler(TileManager.Instance.CurrentLevelData.Camera.RotationFollow);
    }
    else if (currentCameraState == CameraState.Pursuit && PursuerManager.Instance.CurrentPursuer.Value != null)
    {
      var cameraSettings = PursuerManager.Instance.CurrentPursuer.Value.CameraSettings;

      currentOffSetX = cameraSettings.PositionX;
      currentOffSetY = cameraSettings.PositionY;
      currentOffSetZ = cameraSettings.OffsetZ;

      camera.fieldOfView = cameraSettings.FovFar;
      transform.rotation = Quaternion.Euler(cameraSettings.FarRotation);
    }
  }
#endregion

  #region Private Methods

  private void OnPursuerDied()
  {
    if (MainPlayer.Instance.Movement.IsFlying.Value)
      return;

    SwitchToFollow();
  }

  private void PursuitUpdate()
  {
    if (PursuerManager.Instance.CurrentPursuer.Value == null)
      return;

    var cameraSettings = PursuerManager.Instance.CurrentPursuer.Value.CameraSettings;

    // The player–pursuer z gap as a fraction of pursuerStartOffSetZ: with an offset of 8, a gap of
    // 4 gives 0.5. Vector3.Lerp and Mathf.Lerp clamp this value, so a gap of 8 or more gives the
    // far pose and a gap of 0 or less gives the near pose.
    var lerpRatio = (MainPlayer.Instance.transform.position.z - PursuerManager.Instance.CurrentPursuer.Value.transform.position.z) / pursuerStartOffSetZ;
     
    var mainPlayerPosition = MainPlayer.Instance.transform.position;
    // The far end takes x from the settings but y and z from the offset fields, which
    // SwitchToPursuit tweened to PositionY and OffsetZ.
    var endPos = new Vector3(cameraSettings.PositionX, currentOffSetY, mainPlayerPosition.z + currentOffSetZ);
    var startPos = new Vector3(cameraSettings.NearlyPosition.x, cameraSettings.NearlyPosition.y, mainPlayerPosition.z + cameraSettings.NearlyPosition.z);

    transform.position = Vector3.Lerp(startPos, endPos, lerpRatio);
    // Euler angles are blended component by component and then converted to a rotation.
    transform.rotation = Quaternion.Euler(Vector3.Lerp(cameraSettings.NearlyRotation, cameraSettings.FarRotation, lerpRatio));

    camera.fieldOfView = Mathf.Lerp(cameraSettings.FovNear, cameraSettings.FovFar, lerpRatio);
  }

  private IEnumerator ChangeLane(float delay)
  {
    yield return new WaitForSeconds(delay);

    // The state is checked again after the delay, so a lane change queued before a switch to menu,
    // free or look-at is dropped.
    if (currentCameraState == CameraState.Follow || currentCameraState == CameraState.Flying)
      GoToCurrentLane();
  }

  public void SwitchToFly()
  {
    if (currentCameraState == CameraState.Flying)
      return;

    currentCameraState = CameraState.Flying;

    canChangeLane   = true;
    // X is set to 0 directly, so the GoToCurrentLane call below tweens the camera from the center
    // to the player's lane.
    currentOffSetX  = 0;

    // DOKill on the transform also stops rotation and look-at tweens; the old sequence is killed
    // without completing, so its OnComplete, such as the cinematic callback or the Pursuit state
    // change, never runs.
    transform.DOKill();
    if (switchPositionSequence != null)
      switchPositionSequence.Kill();

    switchPositionSequence = DOTween.Sequence().Append(DOTween.To(() => currentOffSetY, x => currentOffSetY = x, flyHeight, switchPositionTime))
                                               .Join(DOTween.To(() => currentOffSetZ, x => currentOffSetZ = x, TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.z, switchPositionTime))
                                               .Join(DOTween.To(() => camera.fieldOfView, x => camera.fieldOfView = x, fovFly, switchPositionTime))
                                               .Join(DOTween.To(() => currentScreenShakeFly, x => currentScreenShakeFly = x, screenShakeStrengthFly, switchPositionTime).SetEase(Ease.InExpo))
                                               .Join(transform.DORotate(TileManager.Instance.CurrentLevelData.Camera.RotationFollow, switchPositionTime))
                                               .Play();

    GoToCurrentLane();
  }

  public void SwitchToFollow()
  {
    if (GameManager.Instance.State.Value == GameState.Dead)
      return;

    currentCameraState = CameraState.Follow;

    canChangeLane = true;

    transform.DOKill();
    if (switchPositionSequence != null)
      switchPositionSequence.Kill();

    switchPositionSequence = DOTween.Sequence().Append(DOTween.To(() => currentOffSetY, x => currentOffSetY = x, TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.y, switchPositionTime))
                                               .Join(DOTween.To(() => currentOffSetZ, x => currentOffSetZ = x, TileManager.Instance.CurrentLevelData.Camera.FollowPlayerOffset.z, switchPositionTime))
                                               .Join(DOTween.To(() => camera.fieldOfView, x => camera.fieldOfView = x, TileManager.Instance.CurrentLevelData.Camera.FOV, switchPositionTime))
                                               .Join(DOTween.To(() => currentScreenShakeFly, x => currentScreenShakeFly = x, 0f, switchPositionTime).SetEase(Ease.OutExpo))
                                               .Join(transform.DORotate(TileManager.Instance.CurrentLevelData.Camera.RotationFollow, switchPositionTime))
                                               .Play();

    GoToCurrentLane();
  }

  private void SwitchToMenu(Transform position)
  {
    currentCameraState = CameraState.Menu;

    transform.DOKill();
    if (switchPositionSequence != null)
      switchPositionSequence.Kill();

    transform.CopyTransform(position);
    camera.fieldOfView = fovMenu;
  }

  private void SwitchToPursuit()
  {
    if (PursuerManager.Instance.CurrentPursuer.Value == null)
      return;

    var cameraSettings = PursuerManager.Instance.CurrentPursuer.Value.CameraSettings;

    canChangeLane = false;

    transform.DOKill();
    if (switchPositionSequence != null)
      switchPositionSequence.Kill();

    // The state becomes Pursuit only when this sequence completes, so until then LateUpdate keeps
    // placing the camera from the offset fields tweened here.
    switchPositionSequence = DOTween.Sequence().Append(transform.DOMoveX(cameraSettings.PositionX, switchPositionTime))
                                               .Join(DOTween.To(() => currentOffSetX, x => currentOffSetX = x, cameraSettings.PositionX, switchPositionTime))
                                               .Join(DOTween.To(() => currentOffSetY, x => currentOffSetY = x, cameraSettings.PositionY, switchPositionTime))
                                               .Join(DOTween.To(() => currentOffSetZ, x => currentOffSetZ = x, cameraSettings.OffsetZ, switchPositionTime))
                                               .Join(transform.DORotate(cameraSettings.FarRotation, switchPositionTime))
                                               .Join(DOTween.To(() => camera.fieldOfView, fov => camera.fieldOfView = fov, cameraSettings.FovFar, switchPositionTime))
                                               .OnComplete(() =>
                                               {
                                                 currentCameraState = CameraState.Pursuit;
                                               })
                                               .Play();
  }
  #endregion
}
