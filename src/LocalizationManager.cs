/*
 * Singleton that reports the current language; as written it always answers "CN" and never
 * English, and later instances destroy their GameObject.
 */
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager Instance { get; private set; }

    public System.EventHandler onLanguageChangeHandler;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public string GetCurrentLanguage()
    {
        return "CN";
    }

    public bool IsCurrentLanguageEn()
    {
        return false;
    }
}
