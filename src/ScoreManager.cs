/*
 * Keeps the running score, egg count and travelled distance as reactive integers that other code
 * can observe. Float accumulators hold the exact totals so fractional increments are not lost;
 * after each change, the public values are set to those totals truncated. The shown score is the
 * pickup score plus the distance score, and both are scaled by the player level at the moment each
 * increment arrives.
 */
using UnityEngine;
using UniRx;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance { get; private set; }
    public IntReactiveProperty CollectedOilCount { get; set; }
    /// <summary>
    /// Multiplier applied to egg pickups; it starts at 1 and Reset sets it back to 1.
    /// </summary>
    public IntReactiveProperty DoubleScoreBonus { get; set; }    
    public IReadOnlyReactiveProperty<int> CurrentScore { get { return currentScore; } }
    public IReadOnlyReactiveProperty<int> EggCount { get { return eggCount; } }
    public IReadOnlyReactiveProperty<int> DistanceScore { get { return distanceScore; } }
    public IReadOnlyReactiveProperty<int> Distance { get { return distance; } }

    [SerializeField]
    private float scoreByDistance = 0.2f;

    private IntReactiveProperty currentScore;
    private IntReactiveProperty eggCount;
    private IntReactiveProperty distanceScore;
    private IntReactiveProperty distance;
    /// <summary>
    /// Unrounded totals; each matching reactive property is set to its truncated value.
    /// </summary>
    private float distanceRaw;
    private float distanceScoreRaw;
    private float currentScoreRaw;

    private void Awake()
    {
        ScoreManager.Instance = this;
        CollectedOilCount = new IntReactiveProperty(0);
        DoubleScoreBonus = new IntReactiveProperty(1);
        currentScore = new IntReactiveProperty(0);
        eggCount = new IntReactiveProperty(0);
        distanceScore = new IntReactiveProperty(0);         
        distance = new IntReactiveProperty(0);
        Reset();
    }   

    public void Reset()
    {
        CollectedOilCount.Value = 0;
        DoubleScoreBonus.Value = 1;
        distance.Value = 0;
        distanceScore.Value = 0;
        currentScore.Value = 0;
        distanceRaw = 0;
        distanceScoreRaw = 0;
        currentScoreRaw = 0;
        eggCount.Value = 0;
    }

    public void AddEgg(float egg_count)
    {
        AddScore(egg_count * DoubleScoreBonus.Value);
        // The cast applies to egg_count before the multiply. Example: 2.7 eggs with bonus 2 adds 4
        // to the count, while the score gets 5.4 times the player level.
        eggCount.Value += (int)egg_count * DoubleScoreBonus.Value;
    }

    public void AddScore(float added_score)
    {
        // Example: added_score 10 at player level 3 adds 30 to the raw pickup score.
        currentScoreRaw += added_score * PlayerProgressionManager.Instance.PlayerLevel.Value;
        currentScore.Value = (int)(currentScoreRaw + distanceScoreRaw);
    }

    public void AddDistance(float distance_increment)
    {
        distanceRaw += distance_increment;
        distance.Value = (int)distanceRaw;

        // Example: at the default 0.2 per unit and level 2, a 5-unit step adds 2.0 to the distance
        // score.
        distanceScoreRaw += scoreByDistance * distance_increment * PlayerProgressionManager.Instance.PlayerLevel.Value;
        distanceScore.Value = (int)distanceScoreRaw;
        currentScore.Value = (int)(currentScoreRaw + distanceScoreRaw);
    }
}
