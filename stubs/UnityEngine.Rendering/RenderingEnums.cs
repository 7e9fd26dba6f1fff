// Stand-in for UnityEngine.Rendering's renderer settings: ShadowCastingMode, LightProbeUsage, ReflectionProbeUsage.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On,
		TwoSided,
		ShadowsOnly
	}

	public enum LightProbeUsage
	{
		Off,
		BlendProbes,
		UseProxyVolume = 4,
		CustomProvided
	}

	public enum ReflectionProbeUsage
	{
		Off,
		BlendProbes,
		BlendProbesAndSkybox,
		Simple
	}
}
