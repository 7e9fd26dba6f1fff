/*
 * In debug builds only, logs the executing assembly's version and draws it as a grey label near
 * the bottom-left corner; in release builds the component removes itself in Start.
 */
using System;
using System.Reflection;
using UnityEngine;


public class VersionNumber : MonoBehaviour
{
    private Rect position = new Rect(0, 0, 100, 20);
    private string version;
    public float ShowVersionForSeconds = -1;

    public string Version
    {
        get { return version ?? (version = Assembly.GetExecutingAssembly().GetName().Version.ToString()); }
    }

	private void Start()
	{
		if (!UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}

		DontDestroyOnLoad(this);

		Debug.Log(string.Format("Currently running version is {0}", Version));
		// A negative value keeps the label; a positive one removes the component after that many
		// seconds; zero draws nothing.
		if (ShowVersionForSeconds >= 0)
		{
			Destroy(this, ShowVersionForSeconds);
		}

		position.x = 10;
		// With the 20-pixel label height, a 1080-pixel screen gives y = 1050.
		position.y = Screen.height - position.height - 10;
	}

	private void OnGUI()
	{
		if (ShowVersionForSeconds == 0 || !UnityEngine.Debug.isDebugBuild)
		{
			return;
		}

        GUI.contentColor = Color.gray;
        GUI.Label(position, string.Format("v{0}", Version));
    }
}
