/*
 * Thin wrapper over Unity PlayerPrefs, reached through a static Instance set in Awake. Each getter
 * and setter passes the key straight through, and booleans are stored as the integers 1 and 0.
 */
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance { get; private set; }

    private void Awake()
    {
        SaveManager.Instance = this;
    }

    public bool HasKey(string name)
    {
        return PlayerPrefs.HasKey(name);
    }

    public float GetFloat(string name)
    {
        return PlayerPrefs.GetFloat(name);
    }

    public void SetFloat(string name, float value)
    {
        PlayerPrefs.SetFloat(name, value);
    }

    public int GetInt(string name)
    {
        return PlayerPrefs.GetInt(name);
    }

    public void SetInt(string name, int value)
    {
        PlayerPrefs.SetInt(name, value);
    }

    /// <summary>
    /// Returns default_value only when the key is absent; any stored integer other than 1 reads as
    /// false.
    /// </summary>
    public bool GetBool(string name, bool default_value = true)
    {
        if (PlayerPrefs.HasKey(name))
        {
            return PlayerPrefs.GetInt(name) == 1;
        }

        return default_value;
    }

    public void SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value == true ? 1 : 0);
    }

    public string GetString(string name)
    {
        return PlayerPrefs.GetString(name);
    }

    public void SetString(string name, string value)
    {
        PlayerPrefs.SetString(name, value);
    }
}
