/*
 * Sets the score bonus to 2 when started and back to 1 when ended, before the base end destroys
 * the effect.
 */
using UnityEngine;

public class DoubleScoreEffect : ItemEffect<ItemEffectData>
{
    public override void EndEffect()
    {
        ScoreManager.Instance.DoubleScoreBonus.Value = 1;
        base.EndEffect();
    }

    protected override void DoStartEffect()
    {
        ScoreManager.Instance.DoubleScoreBonus.Value = 2;
    }
}
