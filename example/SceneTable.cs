using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The scenes are not written, so this table creates the root objects of each scene the code
    /// loads by name, with the references the scene would hold, as Unity loads it.
    /// </summary>
    public static class SceneTable
    {
        public static void Register()
        {
            Engine.Scenes["Login"] = Login;
            Engine.Scenes["Loading"] = Loading;
            Engine.Scenes["Customisation"] = Customisation;
            Engine.Scenes["Map"] = Map;
        }

        /// <summary>Loads the first scene and runs its first frame.</summary>
        public static void Start()
        {
            Register();
            SceneManager.LoadScene("Login");
            Engine.Step();
        }

        static void Login()
        {
            GameObject login = Root("Login");
            global::Login screen = login.AddComponent<global::Login>();
            // The account panel is closed until the account button opens it.
            UI_OfficialAccount panel = login.GetComponentInChildren<UI_OfficialAccount>(true);
            Wire(panel, "UILogin", screen);
            panel.gameObject.SetActive(false);
            login.transform.Find("panelUpdateGame").gameObject.SetActive(false);
            Root("News").AddComponent<UI_Announcement>();
            Activate();
        }

        static void Loading()
        {
            Root("Loading").AddComponent<LoadingScene>();
            Activate();
        }

        static void Customisation()
        {
            UI_Customize screen = Root("Customisation").AddComponent<UI_Customize>();
            // The nickname dialog, its notification and the hourglass are hidden until shown. The
            // dialog holds the input field whose text the screen's Nickname shows.
            GameObject dialog = (GameObject)Field(screen, "NicknameDialog");
            Text nickname = (Text)Field(screen, "Nickname");
            nickname.transform.SetParent(dialog.transform, false);
            nickname.gameObject.AddComponent<InputField>().onValueChanged.AddListener(text => nickname.text = text);
            dialog.SetActive(false);
            ((GameObject)Field(screen, "NicknameNotification")).SetActive(false);
            ((GameObject)Field(screen, "Hourglass")).SetActive(false);
            Activate();
        }

        static void Map()
        {
            GameObject camera = Root("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<MapCamera>();
            LocationManager location = Root("LocationManager").AddComponent<LocationManager>();
            Root("ClientCombat").AddComponent<ClientCombat>();
            // The map's ground, where the debug walk's taps land.
            GameObject ground = Root("Ground");
            ground.layer = LayerMask.NameToLayer("SmallMap");
            ground.AddComponent<BoxCollider>();
            Wire(Root("PlayerInput").AddComponent<PlayerInput>(), "locationManager", location);
            Root("Compass").AddComponent<Compass>();
            // The black-out canvas.
            GameObject saver = Root("BatterySaver");
            saver.AddComponent<Canvas>();
            saver.AddComponent<CanvasGroup>();
            saver.AddComponent<BatterySaver>();
            Root("HUD").AddComponent<UIHud>();
            Root("HUD_WBCatchTimer").AddComponent<HUD_WBCatchTimer>();
            // Not public in the game's assembly; the scene names it all the same.
            Root("ViewportAmbientLightSetter").AddComponent(typeof(global::Login).Assembly.GetType("ViewportAmbientLightSetter"));
            Activate();
        }

        static readonly List<GameObject> loaded = new List<GameObject>();

        // A scene's objects wake together once all are loaded, so roots start inactive.
        static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            loaded.Add(go);
            return go;
        }

        static void Activate()
        {
            foreach (GameObject go in loaded) go.SetActive(true);
            loaded.Clear();
        }

        static object Field(Component target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>Sets a serialized field as the scene file would; the placeholder it held goes.</summary>
        static void Wire(Component target, string field, Component value)
        {
            FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Component placeholder = info.GetValue(target) as Component;
            info.SetValue(target, value);
            if (placeholder != null) UnityEngine.Object.DestroyImmediate(placeholder.gameObject);
        }
    }
}
