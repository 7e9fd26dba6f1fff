/*
 * Counts score gained during a level by adding the growth of ScoreManager's current score each
 * frame.
 */
using UnityEngine;

public class MissionDataScore : MissionData {
    private float previousScore;

    public override void Initialize(string data) {
        base.Initialize(data);
        previousScore = 0;
    }

    public override void UpdateMission(float delta_time) {
        base.UpdateMission(delta_time);
        if (!CanIncrease()) {
            return;
        }

        int score = ScoreManager.Instance.CurrentScore.Value;
        // For example, a score going from 400 to 450 adds 50.
        float difference = score - previousScore;
        IncreaseAmount(difference);
        previousScore = score;
    }
}
