using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The prefabs the game instantiates: Game's canvas, camera, popup manager and states, the popups, and the
/// screens that the states load by name from Resources/Screens.
/// </summary>
public static class Prefabs
{
    public static void RegisterResources()
    {
        Resources.Register("Screens/LandingScreen", ScreenPrefab<UIScreen>("LandingScreen"));
        Resources.Register("Screens/LoadingScreen", ScreenPrefab<LoadingScreen>("LoadingScreen"));
    }

    public static UIState State(string name, string firstScreen)
    {
        GameObject prefab = StandInEngine.Prefab(name, null, typeof(RectTransform), typeof(UIState));
        UIState state = prefab.GetComponent<UIState>();
        state.FirstScreen = firstScreen;
        return state;
    }

    public static GameObject Canvas()
    {
        return StandInEngine.Prefab("Canvas", go =>
        {
            go.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        }, typeof(RectTransform), typeof(Canvas));
    }

    public static GameObject Camera()
    {
        return StandInEngine.Prefab("Main Camera", go => go.tag = "MainCamera", typeof(Camera));
    }

    public static GameObject PopupManager()
    {
        return StandInEngine.Prefab("PopupManager", go =>
        {
            Inspector.Set(go.GetComponent<PopupManager>(), "m_popups", new Popup[]
            {
                MessagePopup<GenericErrorPopup>(PopupType.GenericError, "m_errorMessage", "OnDismissed"),
                MessagePopup<GenericInfoPopup>(PopupType.GenericInfo, "m_message", "OnDismissed"),
            });
        }, typeof(RectTransform), typeof(PopupManager));
    }

    /// <summary>A screen: its script on a full-screen UI object that slides in and out.</summary>
    public static GameObject ScreenPrefab<T>(string name) where T : UIScreen
    {
        return StandInEngine.Prefab(name, go =>
        {
            go.AddComponent<T>();
            Inspector.Transition(go, Transition.Type.EaseIn, 0.25f);
            Inspector.Transition(go, Transition.Type.EaseOut, 0.25f);
        }, typeof(RectTransform));
    }

    /// <summary>A popup with a title, a message and one button that dismisses it.</summary>
    private static T MessagePopup<T>(PopupType type, string messageField, string dismissMethod) where T : Popup
    {
        GameObject prefab = StandInEngine.Prefab(typeof(T).Name, go =>
        {
            T popup = go.AddComponent<T>();
            popup.Type = type;
            Inspector.Set(popup, "m_title", Inspector.Child<TextMeshProUGUI>(go.transform, "Title"));
            Inspector.Set(popup, messageField, Inspector.Child<TextMeshProUGUI>(go.transform, "Message"));
            Inspector.Button(go.transform, "OK", popup, dismissMethod);
            Inspector.Transition(go, Transition.Type.EaseIn, 0.25f);
            Inspector.Transition(go, Transition.Type.EaseOut, 0.25f);
        }, typeof(RectTransform));
        return prefab.GetComponent<T>();
    }
}
