// Stand-in for UnityEngine's Animator: stores its parameters, layer weights and the state each layer was told to play; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public string name;
		public float normalizedTime { get; internal set; }

		public bool IsName(string state_name) { return name == state_name; }
	}

	public class Animator : Behaviour
	{
		// The controller's layer names, by index (layer 0 is the base layer).
		public string[] layerNames = { "Base Layer" };

		[SerializeField] private float m_Speed = 1f;
		private Dictionary<string, object> parameters = new Dictionary<string, object>();
		private Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		private Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

		public float speed { get { return m_Speed; } set { m_Speed = value; } }

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		/// <summary>
		/// Unity clears a trigger when a transition consumes it; here it stays true until
		/// ResetTrigger or Rebind.
		/// </summary>
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public bool GetBool(string name) { return Get(name, false); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public int GetInteger(string name) { return Get(name, 0); }

		private T Get<T>(string name, T default_value)
		{
			object value;
			return parameters.TryGetValue(name, out value) && value is T ? (T)value : default_value;
		}

		public int layerCount { get { return layerNames.Length; } }
		public int GetLayerIndex(string layer_name) { return System.Array.IndexOf(layerNames, layer_name); }
		public string GetLayerName(int layer_index) { return layer_index >= 0 && layer_index < layerNames.Length ? layerNames[layer_index] : null; }
		public void SetLayerWeight(int layer_index, float weight) { layerWeights[layer_index] = weight; }

		public float GetLayerWeight(int layer_index)
		{
			float weight;
			return layerWeights.TryGetValue(layer_index, out weight) ? weight : layer_index == 0 ? 1f : 0f;
		}

		public void Play(string state_name, int layer = -1, float normalized_time = float.NegativeInfinity)
		{
			// A layer of -1 means layer 0 here; Unity plays the first layer that has the state.
			int index = layer < 0 ? 0 : layer;
			states[index] = new AnimatorStateInfo { name = state_name, normalizedTime = float.IsInfinity(normalized_time) ? 0f : normalized_time };
		}

		public void CrossFade(string state_name, float transition_duration, int layer = -1)
		{
			// The duration is ignored: the state switches at once.
			Play(state_name, layer);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer_index)
		{
			AnimatorStateInfo info;
			return states.TryGetValue(layer_index, out info) ? info : new AnimatorStateInfo();
		}

		// Back to the controller's defaults: parameters and played states are cleared.
		public void Rebind()
		{
			parameters.Clear();
			states.Clear();
		}
	}
}
