// The start: plays the Unity host's part for the game. It registers the assets the game loads from
// Resources, builds the main-menu and stage scenes in code, runs the frame loop at
// Application.targetFrameRate and reads typed commands, one a line, the way a player presses buttons.
// Usage: dotnet run --project example [preferences file, default playerprefs.txt]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Host
{
    /// <summary>
    /// Every root object Root creates, in creation order. Menu and Stage hand a copy to the engine
    /// to load, and Stage clears the list first.
    /// </summary>
    readonly List<GameObject> scene = new List<GameObject>();
    // The panels and buttons whose state the screen shows, by name.
    readonly Dictionary<string, GameObject> ui = new Dictionary<string, GameObject>();
    /// <summary>
    /// The stage's one traffic car. It starts parked 100 m behind the origin; the pass and crash
    /// commands use it.
    /// </summary>
    GameObject traffic;
    /// <summary>
    /// The same Text the stage's TCS_Viewport writes its points to, kept so Screen can print it.
    /// </summary>
    Text points;
    /// <summary>
    /// Belongs to the menu scene, so Screen reads it only while the menu handler exists.
    /// </summary>
    TCS_Error error;

    public Host(string prefsPath)
    {
        // Typed numbers such as "wait 0.5" and the printed floats then use a dot, whatever the
        // machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Must come before the assets are registered, because Reset clears Resources.assets and
        // opens the preferences file.
        Engine.Reset(prefsPath);
        // Layer 8 is registered under the name the properties give as trafficCarsLayer, so
        // NameToLayer in Stage finds it.
        LayerMask.layers["TrafficCar"] = 8;

        TCS_Properties properties = ScriptableObject.CreateInstance<TCS_Properties>();
        properties.trafficCarsLayer = "TrafficCar";
        properties.earnedCoin = Clip("earnedCoin");
        properties.energyBuzz = Clip("energyBuzz");
        properties.nearMissAudioClip = Clip("nearMiss");
        Resources.assets["TCS_Properties"] = properties;

        TCS_PlayerVehicles vehicles = ScriptableObject.CreateInstance<TCS_PlayerVehicles>();
        // The list index is what the gameplay handler reads back as SelectedVehicleIndex. Only the
        // first entry starts unlocked and has no price.
        vehicles.vehicles = new[]
        {
            new TCS_PlayerVehicles.Vehicles { vehicle = Vehicle("Roadster"), unlocked = true },
            new TCS_PlayerVehicles.Vehicles { vehicle = Vehicle("Pickup"), price = 1000, selectableForArena = false },
            new TCS_PlayerVehicles.Vehicles { vehicle = Vehicle("Racer"), price = 3000, selectableForHighway = false },
        };
        Resources.assets["TCS_PlayerVehicles"] = vehicles;

        // Any stage name SelectScene chose loads the stage; with none chosen there is no scene to load.
        Engine.sceneBuilder = name => name == "" ? null : Stage();
        // Loading runs Awake and OnEnable on the active menu objects at once; their Start waits
        // for the first frame.
        Engine.Load(Menu());
    }

    // A blank placeholder: the game has no sound files here.
    static AudioClip Clip(string name) => new AudioClip { name = name, length = 1f };

    /// <summary>
    /// Builds a template vehicle. It is never loaded itself, so its behaviours get no messages; the
    /// gameplay handler instantiates a copy.
    /// </summary>
    static GameObject Vehicle(string name)
    {
        GameObject car = new GameObject(name);
        car.AddComponent<Rigidbody>();
        car.AddComponent<Collider>().size = new Vector3(1.8f, 1.2f, 4f);
        car.AddComponent<TCS_PlayerHandler>();
        WheelCollider wheel = Child(car, "Wheel", new Vector3(0.8f, -0.3f, 1.2f)).AddComponent<WheelCollider>();
        wheel.radius = 0.35f;
        wheel.suspensionDistance = 0.2f;
        Child(car, "Projector", new Vector3(0, 2, 0)).AddComponent<TCS_ProjectorRotation>();
        return car;
    }

    /// <summary>
    /// Sets the parent first because that setter keeps the world position; the following
    /// localPosition then places the child relative to the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>
    /// SetActive runs before loading, so it sends no messages; Load later propagates only to
    /// objects whose activeSelf is true.
    /// </summary>
    GameObject Root(string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        scene.Add(go);
        return go;
    }

    /// <summary>
    /// Registering in ui lets Screen list the object when shown and lets a command pass it by name.
    /// </summary>
    GameObject Ui(string name, bool active) => ui[name] = Root(name, active);

    GameObject[] Menu()
    {
        TCS_MenuHandlerMainMenu menu = Root("MainMenu").AddComponent<TCS_MenuHandlerMainMenu>();
        // Every public GameObject field of the menu handler gets its own root. Only
        // backgroundMenu, entranceMenu and showroomCamera start active; the rest start hidden.
        foreach (FieldInfo field in typeof(TCS_MenuHandlerMainMenu).GetFields().Where(f => f.FieldType == typeof(GameObject)))
            field.SetValue(menu, Ui(field.Name, field.Name == "backgroundMenu" || field.Name == "entranceMenu" || field.Name == "showroomCamera"));
        menu.coinsText = Root("coinsText").AddComponent<Text>();
        menu.priceText = Root("priceText").AddComponent<Text>();
        menu.soundsONSprite = new Sprite { name = "soundsON" };
        menu.soundsOFFSprite = new Sprite { name = "soundsOFF" };
        menu.soundSprite = Root("soundImage").AddComponent<Image>();
        menu.soundSprite.sprite = menu.soundsONSprite;

        menu.spawnTransform = Root("spawnTransform").transform;
        menu.spawnTransform.eulerAngles = new Vector3(0, 150, 0);
        // showroomCamera was filled by the loop above, so it already holds a root here.
        menu.showroomCamera.transform.eulerAngles = new Vector3(20, 0, 0);
        menu.showroomCamera.AddComponent<TCS_OrbitCamera>().target = menu.spawnTransform;

        error = Root("error").AddComponent<TCS_Error>();
        error.errorPanel = Root("errorPanel", false);
        error.errorText = error.errorPanel.AddComponent<Text>();
        Root("ads").AddComponent<GoogleMobileAdsDemoScript>();
        return scene.ToArray();
    }

    /// <summary>
    /// Runs inside Engine.Step before the old scene is unloaded. Clearing ui drops the menu panels
    /// from Screen's list.
    /// </summary>
    GameObject[] Stage()
    {
        scene.Clear();
        ui.Clear();
        GameObject ground = Root("ground");
        // A 2000 m square slab one metre thick, centred at y -0.5, so its top face is at y 0.
        ground.AddComponent<Collider>().size = new Vector3(2000, 1, 2000);
        ground.transform.position = new Vector3(0, -0.5f, 0);

        TCS_GameplayHandler gameplay = Root("gameplay").AddComponent<TCS_GameplayHandler>();
        gameplay.spawnPoint = Root("spawnPoint").transform;
        gameplay.spawnPoint.position = new Vector3(0, 2, 0);
        gameplay.spawnPoint.eulerAngles = new Vector3(0, 30, 0);
        gameplay.gameOverPanel = Root("gameOverPanel", false);
        gameplay.gameOverText = gameplay.gameOverPanel.AddComponent<Text>();
        // The chained assignment gives the viewport and this host the same Text.
        points = Root("viewport").AddComponent<TCS_Viewport>().pointsText = Root("pointsText").AddComponent<Text>();

        traffic = Root("trafficCar");
        // This lookup depends on the layer registration in the constructor.
        traffic.layer = LayerMask.NameToLayer(TCS_Properties.Instance.trafficCarsLayer);
        traffic.AddComponent<Collider>().size = new Vector3(1f, 1.5f, 4f);
        traffic.transform.position = new Vector3(0, 0, -100);
        return scene.ToArray();
    }

    /// <summary>Runs one typed command and returns what it printed, then what the screen shows.</summary>
    public string Run(string line)
    {
        // Swapping Console.Out captures Debug.Log and print output from the command. The finally
        // block restores the real console even when the command throws.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // Splits at the first space only, so everything after the command word stays one
            // argument.
            Command(line.Trim().Split(' ', 2));
        }
        catch (Exception e)
        {
            // Any failure, such as a missing argument or no car in the menu, ends up here as a
            // single printed line.
            Console.WriteLine("Can't do that: " + e.Message);
        }
        finally
        {
            Console.SetOut(console);
        }
        // The captured prints come first, then the state line.
        return output + Screen();
    }

    void Command(string[] words)
    {
        // Is null when only a word was typed; float.Parse then throws, and Run reports it.
        string arg = words.Length > 1 ? words[1].Trim() : null;
        // Null while the menu is loaded, so the car commands fail there through Run's catch.
        TCS_PlayerHandler car = Object.FindObjectOfType<TCS_PlayerHandler>();
        switch (words[0])
        {
            case "wait":
                // Returns early, so wait does not also get the extra frame at the end; "wait 0"
                // still runs one frame.
                Frames(float.Parse(arg));
                return;
            case "speed":
                // Converts km/h to m/s along the car's facing; for example, "speed 90" gives 25
                // m/s.
                car.GetComponent<Rigidbody>().velocity = car.transform.forward * (float.Parse(arg) / 3.6f);
                break;
            case "pickup":
                GameObject pickup = new GameObject(arg) { tag = arg };
                pickup.transform.position = car.transform.position;
                Collider trigger = pickup.AddComponent<Collider>();
                trigger.isTrigger = true;
                // Loading puts the pickup in the scene; the trigger message is then sent straight
                // to the car's behaviours.
                Engine.Load(pickup);
                car.gameObject.SendMessage("OnTriggerEnter", trigger);
                break;
            case "pass":
                // Alongside, a metre to the car's right, for a frame; then it is left far behind.
                traffic.transform.position = car.transform.TransformPoint(Vector3.right);
                traffic.transform.rotation = car.transform.rotation;
                // One frame with the traffic car alongside lets the player's near-miss check see
                // it.
                Frames(0);
                traffic.transform.position = car.transform.position - car.transform.forward * 100;
                break;
            case "crash":
                // The argument scales a relative velocity along the car's forward, and the
                // collision is reported as being with the traffic car.
                car.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = car.transform.forward * float.Parse(arg), gameObject = traffic });
                break;
            default:
                // A menu button: its OnClick calls the handler's public method with the argument it was given.
                MethodInfo method = typeof(TCS_MenuHandlerMainMenu).GetMethod(words[0]);
                // Reports an unknown command when no public method has that name or when no menu
                // is loaded, as during a stage.
                if (method == null || !TCS_MenuHandlerMainMenu.Instance)
                {
                    Console.WriteLine("Unknown command: " + words[0]);
                    return;
                }
                // Only the first parameter counts; a null type means the method takes none.
                Type type = method.GetParameters().FirstOrDefault()?.ParameterType;
                // GameObject arguments are looked up by name in ui, so an unknown name throws
                // KeyNotFoundException. Others are converted, e.g. "2" to an int.
                object value = type == typeof(GameObject) ? ui[arg] : type == null ? null : Convert.ChangeType(arg, type);
                // DoNotWrapExceptions makes Run print the handler's own message rather than a
                // TargetInvocationException.
                method.Invoke(TCS_MenuHandlerMainMenu.Instance, BindingFlags.DoNotWrapExceptions, null, type == null ? null : new[] { value }, null);
                break;
        }
        // One frame after each command, so Update runs and any requested scene change happens
        // before Screen reads the state.
        Frames(0);
    }

    /// <summary>Runs frames for that many seconds, at least one; the host moves the car's body by its velocity.</summary>
    void Frames(float seconds)
    {
        // The default targetFrameRate of -1 means 60 frames per second here.
        int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
        // Runs round(seconds × fps) frames, with at least one: "wait 2" at 60 fps is 120 frames.
        // The loop stops as soon as a frame sets quit.
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds * fps)) && !Engine.quit; i++)
        {
            // In a stage the spawned car is the only Rigidbody, since the template vehicle is
            // never in the scene.
            Rigidbody body = Object.FindObjectOfType<Rigidbody>();
            if (body)
                body.transform.position += body.velocity * (Time.timeScale / fps);
            // Passes unscaled seconds, because Step applies timeScale itself.
            Engine.Step(1f / fps);
        }
    }

    /// <summary>
    /// Gives one state line: the menu's if its handler exists, otherwise the stage's when both
    /// gameplay and car exist, otherwise quit or no scene.
    /// </summary>
    public string Screen()
    {
        TCS_MenuHandlerMainMenu menu = TCS_MenuHandlerMainMenu.Instance;
        TCS_GameplayHandler gameplay = TCS_GameplayHandler.Instance;
        TCS_PlayerHandler car = Object.FindObjectOfType<TCS_PlayerHandler>();
        // Checks each entry's own active flag, not whether its parent is active.
        string shown = string.Join(" ", ui.Where(p => p.Value.activeSelf).Select(p => p.Key));
        if (menu)
        {
            Transform camera = menu.showroomCamera.transform;
            return $"coins {menu.coinsText.text} | showing: {shown} | price {menu.priceText.text} | car {(car ? car.name : "-")}"
                + $" | sound {menu.soundSprite.sprite} volume {AudioListener.volume} | quality {QualitySettings.GetQualityLevel()}"
                + (error.errorPanel.activeSelf ? " | error: " + error.errorText.text : "")
                + $" | camera {camera.position} angle {camera.eulerAngles.y:F1}";
        }
        if (gameplay && car)
            return $"mode {gameplay._gameType} | started {gameplay.gameStarted} | speed {car.speed:F0} km/h | energy {car.totalEnergy:F1}"
                + $" | coins {car.totalCoins} | over-speed {car.overSpeedCoins} | near misses {car.nearMisses} combo {car.combo} max {car.maxCombo}"
                + $" | points {points.text} | game over: {(gameplay.gameOverPanel.activeSelf ? gameplay.gameOverText.text : "-")}"
                + $" | projector {car.GetComponentInChildren<TCS_ProjectorRotation>().transform.eulerAngles}";
        return Engine.quit ? "(quit)" : "(no scene)";
    }

    public static void Main(string[] args)
    {
        Host host = new Host(args.Length > 0 ? args[0] : "playerprefs.txt");
        // The first frame runs Start, then the opening state is printed.
        Console.WriteLine(host.Run("wait 0"));
        string line;
        // Stops at the end of input or once a command quits.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
            if (line.Trim() != "")
                Console.WriteLine(host.Run(line));
        // Unloading sends OnDisable to whatever is still loaded.
        Engine.Unload();
    }
}
