/*
 * Drives the curved-world shader controller on this object. Update pushes the bend (axisX, axisY)
 * and bias (distanceToStartEventX, distanceToStartEventY) fields to the controller every frame, so
 * the DOTween tweens only need to animate those fields. The player's transform is the pivot of the
 * curve. Rotation and Incline choose a random direction and time their tweens from the player's
 * speed, so the bend fades as the player covers the bias distance.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;
using DG.Tweening;

public class CurvedWorldManager : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Change vertical inclination front of the player")]
    private float axisX;

    [SerializeField]
    [Tooltip("Change horizontal inclination front of the player")]
    private float axisY;

    [SerializeField]
    private float distanceToStartEventY;

    [SerializeField]
    private float distanceToStartEventX;

    [SerializeField]
    private float multiplierSpeedX = 1f;

    [SerializeField]
    private float inclineForce = 10f;

    [SerializeField]
    private float ascendDistance = 10f;

    [SerializeField]
    private float distanceOnTheTop = 15f;

    [SerializeField]
    private float rotationValor = 10f;

    [SerializeField]
    private float multiplierSpeedY = 5;

    private CurvedWorld_Controller curveWorld;

    private Transform player;

    /// <summary>
    /// Direction sign, either 1 or -1, picked at random for each effect.
    /// </summary>
    private int orientation = 1;

    public static CurvedWorldManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        curveWorld = GetComponent<CurvedWorld_Controller>();
    }

    private void Start()
    {
        player = MainPlayer.Instance.transform;
        // The curve is computed around the player, so MainPlayer.Instance must exist by Start.
        curveWorld.pivotPoint = player;
    }

    void Update()
    {
        curveWorld.SetBend(new Vector3(axisX, axisY));
        curveWorld.SetBias(new Vector3(distanceToStartEventX, distanceToStartEventY));
    }

    public void CurveYWorld(float y, float duration)
    {
        // Tweens axisY to y over duration seconds; Update applies each intermediate value.
        DOTween.To(() => axisY, x => axisY = x, y, duration);
    }

    private void Rotation()
    {
        // UnityEngine.Random.value is in [0, 1], so each side has even odds.
        orientation = Random.value < 0.5f ? 1 : -1;
        axisY = rotationValor * orientation;
        distanceToStartEventY = 100f;
        // The bias shrinks from 100 to 0 in the time the player needs to travel 100 units, for
        // example 5 s at speed 20; afterwards the sideways bend eases back to 0 over
        // multiplierSpeedY seconds.
        DOTween.To(() => distanceToStartEventY, x => distanceToStartEventY = x, 0, distanceToStartEventY / MainPlayer.Instance.Movement.Speed).SetEase(Ease.Linear).OnComplete(()=> {
            DOTween.To(() => axisY, x => axisY = x, 0, 1 * multiplierSpeedY);
        });
    }

    private void Incline()
    {
        distanceToStartEventX = 100f;
        orientation = Random.value < 0.5f ? 1 : -1;
        // Append steps play one after another, while Join runs alongside the step appended just
        // before it. The sequence leans the world one way, brings the bias from 100 down to 0 at
        // the player's speed, then rises to ascendDistance and distanceOnTheTop with the bend
        // flipped. Finally it travels ascendDistance at player speed and drops back with the
        // original lean before returning to flat.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => axisX, x => axisX = x, inclineForce * orientation, 1 * multiplierSpeedX)).SetEase(Ease.Linear);
        // Speed is read when the sequence is built, so later speed changes do not alter these
        // durations.
        sequence.Append(DOTween.To(() => distanceToStartEventX, x => distanceToStartEventX = x, 0, distanceToStartEventX / MainPlayer.Instance.Movement.Speed));
        sequence.Append(DOTween.To(() => axisX, x => axisX = x, 0, 1 * multiplierSpeedX)).SetEase(Ease.Linear);
        sequence.Append(DOTween.To(() => distanceToStartEventX, x => distanceToStartEventX = x, ascendDistance, 1 * multiplierSpeedX).SetEase(Ease.Linear));
        sequence.Join(DOTween.To(() => axisX, x => axisX = x, inclineForce * -orientation, 1 * multiplierSpeedX).SetEase(Ease.Linear));
        sequence.Append(DOTween.To(() => axisX, x => axisX = x, 0, 1 * multiplierSpeedX)).SetEase(Ease.Linear);
        sequence.Append(DOTween.To(() => distanceToStartEventX, x => distanceToStartEventX = x, distanceOnTheTop, 1 * multiplierSpeedX).SetEase(Ease.Linear));
        sequence.Join(DOTween.To(() => axisX, x => axisX = x, inclineForce * - orientation, 1 * multiplierSpeedX).SetEase(Ease.Linear));
        sequence.Append(DOTween.To(() => axisX, x => axisX = x, 0, 1 * multiplierSpeedX)).SetEase(Ease.Linear);
        sequence.Append(DOTween.To(() => distanceToStartEventX, x => distanceToStartEventX = x, ascendDistance, ascendDistance / MainPlayer.Instance.Movement.Speed)).SetEase(Ease.Linear);
        sequence.Append(DOTween.To(() => distanceToStartEventX, x => distanceToStartEventX = x, 0, 1 * multiplierSpeedX).SetEase(Ease.Linear));
        sequence.Join(DOTween.To(() => axisX, x => axisX = x, inclineForce * orientation, 1 * multiplierSpeedX).SetEase(Ease.Linear));
        sequence.Append(DOTween.To(() => axisX, x => axisX = x, 0, 1 * multiplierSpeedX)).SetEase(Ease.Linear);
        sequence.Play();
    }
}
