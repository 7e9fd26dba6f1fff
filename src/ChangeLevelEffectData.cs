/*
 * Serializable item effect data holding one distance setting, defaulting to 240.
 */
using UnityEngine;
using System;
using SmartLocalization;
using SynoNix;

[Serializable]
public class ChangeLevelEffectData : ItemEffectData
{
    public int Distance = 240;
}
