/*
 * Holds the mission set given to SetMissions and forwards gameplay events and frame time to each
 * mission. It enables itself only while GameManager is Running or InPursuit, so Update ticks
 * missions only during play. Progress is saved as one slash-separated string. SaveMissions appends
 * each mission's amount in order, and LoadMissions hands each mission its segment by position.
 */
using System.Collections.Generic;
using BitStrap;
using UnityEngine;
using UniRx;

public class MissionManager : SynoNix.Singleton<MissionManager>
{
	private IReactiveProperty<IEnumerable<MissionData>> missions = new ReactiveProperty<IEnumerable<MissionData>>();

	/// <summary>
	/// Returns true for an empty set. Missions must have been set first.
	/// </summary>
	public bool AreMissionsEnded
	{
		get
		{
			foreach (MissionData mission in missions.Value)
			{
				if (!mission.IsCompleted.Value) return false;
			}

			return true;
		}
	}

	public IReadOnlyReactiveProperty<IEnumerable<MissionData>> Missions
	{
		get
		{
			return missions;
		}
	}

	public void Start()
	{
		// The subscription fires at once with the current state, so enabled is correct from Start
		// on.
		GameManager.Instance.State.Subscribe(OnGameManagerStateUpdated);
	}

	public void Update()
	{
		foreach (MissionData mission in missions.Value)
		{
			mission.UpdateMission(Time.deltaTime);
		}
	}

	public void Reset()
	{
		LoadMissions();
	}

	public void TriggerEventMission(MissionEventType type)
	{
		foreach (MissionData mission in missions.Value)
		{
			mission.TriggerEventMission(type);
		}
	}

	public void TriggerEventMission(MissionEventType type, int amount)
	{
		foreach (MissionData mission in missions.Value)
		{
			mission.TriggerEventMission(type, amount);
		}
	}

	public void TriggerEventMission(MissionEventType type, bool value)
	{
		foreach (MissionData mission in missions.Value)
		{
			mission.TriggerEventMission(type, value);
		}
	}
	
	public void TriggerEventMission(MissionEventType type, ItemEffectType effect_type)
	{
		foreach (MissionData mission in missions.Value)
		{
			mission.TriggerEventMission(type, effect_type);
		}
	}

	public void SetMissions(IEnumerable<MissionData> current_missions)
	{
		this.missions.Value = current_missions;
	}

	[Button]
	public void ResetMissions()
	{
		// "0/0/0" gives three zero segments.
		SaveManager.Instance.SetString("MissionsProgression", "0/0/0");

		LoadMissions();
	}

	public void LoadMissions()
	{
		string missionProgression = SaveManager.Instance.GetString("MissionsProgression");

		if(string.IsNullOrEmpty(missionProgression))
		{
			// With nothing saved, each mission is initialized from an empty string.
			foreach (MissionData mission in missions.Value)
			{
				mission.Initialize(string.Empty);
			}

			return;
		}

		// SaveMissions leaves a trailing slash, so Split returns one more segment than there are
		// missions. For example, two missions saved as "3/12/" split into "3", "12" and an empty
		// last segment that is never read.
		string[] saveMissions = missionProgression.Split('/');

		int currentIndex = 0;
		foreach (MissionData mission in missions.Value)
		{
			mission.Initialize(saveMissions[currentIndex]);
			currentIndex++;
		}
	}

	public void SaveMissions()
	{
		string missionProgression = string.Empty;
		foreach (MissionData mission in missions.Value)
		{
			missionProgression += mission.GetStringAmount() + "/";
		}

		SaveManager.Instance.SetString("MissionsProgression", missionProgression);
	}

	private void OnGameManagerStateUpdated(GameState game_state)
	{
		switch (game_state)
		{
			case GameState.Running:
			case GameState.InPursuit:
				enabled = true;
				break;
			default:
				enabled = false;
				break;
		}
	}
}
