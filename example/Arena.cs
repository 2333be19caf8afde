/*
 * Builds the arena scene in code and drives it from standard input. Main loads the scene through
 * Load. Then, for each line, Play holds the named keys and axes, runs that many frames and lets
 * go, and Show prints the state that results. Show finds everything through the CoinCounter on
 * Camera.main, so Load must come before Play or Show. Build fixes the child order that Show reads
 * by index: the confetti is the rig's first child, the stopwatch hand is its second child, and
 * each player's head comes first with the face under it.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does what the engine and the arena scene would: builds the arena in code, plays lines of typed
/// input and prints what a player would see.
/// </summary>
public static class Arena
{
    static void Main(string[] args)
    {
        // Any argument exactly equal to "perspective" picks the CameraDirector rig.
        Load(args.Contains("perspective"));
        // Reads until end of input. A line that can't be read is reported and changes nothing,
        // since Play rejects it before running any frame.
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine(Play(line) ? Show() : "can't read \"" + line + "\", skipped");
    }

    /// <summary>
    /// Registers the arena scene and loads it, with nothing held; a perspective rig has
    /// CameraDirector in place of CameraControl.
    /// </summary>
    public static void Load(bool perspective = false)
    {
        Input.Release();
        // Register replaces any earlier builder under "Arena", so loading again with the other
        // flag rebuilds with the other rig.
        Engine.Register("Arena", () => Build(perspective));
        Engine.Load("Arena");
    }

    /// <summary>
    /// Plays a line such as "50 Player Horizontal 1=1; Top Vertical 2=-1": that many frames with
    /// those keys and axes held, keys going down on the first frame. False, with nothing played,
    /// when the line can't be read.
    /// </summary>
    public static bool Play(string line)
    {
        // Splitting at the first space only keeps every hold in parts[1]. For "50 Player
        // Horizontal 1=1; Top Vertical 2=-1" the count is 50 and the holds are "Player Horizontal
        // 1=1; Top Vertical 2=-1". A bare "50" runs 50 frames with nothing held.
        string[] parts = line.Trim().Split(' ', 2);
        // Counts such as "0", "-3" or "x" are refused.
        if (!int.TryParse(parts[0], out int frames) || frames < 1)
            return false;
        // Entries are split at ';', trimmed and emptied ones dropped. The example gives axis
        // "Player Horizontal 1" at 1 and axis "Top Vertical 2" at -1.
        foreach (string held in parts.Skip(1).SelectMany(p => p.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)))
        {
            string[] axis = held.Split('=');
            // The invariant culture makes "-0.5" read the same under any locale. Without '=',
            // Enum.TryParse also accepts numeric text such as "7", which IsDefined then refuses.
            if (axis.Length == 2 && float.TryParse(axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                Input.SetAxis(axis[0].Trim(), value);
            else if (axis.Length == 1 && Enum.TryParse(held, out KeyCode key) && Enum.IsDefined(key))
                Input.Hold(key);
            else
            {
                // Lets go of what earlier entries already held, so a bad line leaves no input
                // behind.
                Input.Release();
                return false;
            }
        }
        // Keys count as down only on the first frame, because each frame clears the down set while
        // held keys and axes stay set.
        for (int i = 0; i < frames; i++)
            Engine.Frame();
        // The next line starts with nothing held, so a key named again goes down again.
        Input.Release();
        return true;
    }

    /// <summary>
    /// The texts, the win image, the confetti, the stopwatch, the players with their tops, and the camera.
    /// </summary>
    public static string Show()
    {
        CoinCounter counter = Camera.main.GetComponent<CoinCounter>();
        Transform watch = counter.stopwatch.transform;
        // The win image's sprite name shows only while the image is active. The confetti is read
        // from the rig's first child.
        string text = $"clock {counter.timeUI.text} | prompt {counter.spaceText.text} | P1 {counter.p1score.GetComponent<Text>().text}"
            + $" | P2 {counter.p2score.GetComponent<Text>().text} | win image "
            + (counter.winImage.activeSelf ? counter.winImage.GetComponent<Image>().sprite.name : "hidden")
            + $" | confetti {(counter.transform.parent.GetChild(0).GetComponent<ParticleSystem>().emission.enabled ? "on" : "off")}"
            + $" | stopwatch hand {watch.GetChild(1).eulerAngles.z:F1} scale {watch.localScale}"
            + $" | coins {GameObject.FindGameObjectsWithTag("Coin").Length}";
        foreach (GameObject player in counter.currentPlayers)
        {
            // The head is the player's first child because Build adds it before the hands and
            // body. "plain" means the renderer has no material yet, as Part leaves it.
            Transform head = player.transform.GetChild(0);
            Transform top = player.GetComponent<PlayerMovement>().topObject.transform;
            text += $"\n{player.name} {player.transform.position} face {head.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial?.name ?? "plain"}"
                + $", head {head.GetComponent<MeshRenderer>().sharedMaterial?.name ?? "plain"}, beam {(player.GetComponent<LineRenderer>().enabled ? "on" : "off")}"
                + $" | top {top.position} tilt {top.GetChild(0).eulerAngles.z:F1}";
        }
        // The camera sits 10 units above the rig, where Build places it.
        return text + $"\nrig {counter.transform.parent.position}, camera {Camera.main.transform.position} size {Camera.main.orthographicSize:F2}";
    }

    /// <summary>
    /// Runs while Engine.Load has loading set, so Awake goes to the scene's objects only after all
    /// of them exist.
    /// </summary>
    static void Build(bool perspective)
    {
        GameObject coin = Engine.Prefab("Coin");
        coin.tag = "Coin";
        coin.layer = 8;
        coin.AddComponent<CoinMovement>();
        coin.AddComponent<Rigidbody>().drag = 2;
        coin.AddComponent<SphereCollider>().radius = 0.3f;
        Part("Coin Mesh", coin.transform, Vector3.zero);

        GameObject top = Engine.Prefab("Top");
        top.AddComponent<TopMovement>().speed = 250;
        top.AddComponent<IsTop>();
        top.AddComponent<Rigidbody>().drag = 1;
        top.AddComponent<SphereCollider>();
        Part("Spinner", top.transform, Vector3.zero);

        // Euler(90, 0, 0) turns forward (0, 0, 1) to (0, -1, 0), so the rig looks straight down
        // onto the arena.
        GameObject rig = new GameObject("Camera Rig");
        rig.transform.rotation = Quaternion.Euler(90, 0, 0);
        if (perspective)
            rig.AddComponent<CameraDirector>().m_ZoomSpeed = 2;
        else
            rig.AddComponent<CameraControl>();
        // This must be added before the camera so that it is child 0 of the rig, which Show reads
        // for the confetti state.
        new GameObject("Confetti").AddComponent<ParticleSystem>().transform.SetParent(rig.transform);
        GameObject view = new GameObject("Main Camera") { tag = "MainCamera" };
        view.transform.SetParent(rig.transform);
        view.transform.localPosition = new Vector3(0, 10, 0);
        // Set on the view as well, because a child here keeps its own rotation rather than taking
        // the rig's.
        view.transform.rotation = Quaternion.Euler(90, 0, 0);
        view.AddComponent<Camera>();

        CoinCounter counter = view.AddComponent<CoinCounter>();
        counter.gameTime = 90;
        // The RectTransform replaces the plain Transform, as for any UI object.
        Transform canvas = new GameObject("Canvas").AddComponent<RectTransform>();
        counter.timeUI = UI<Text>("Clock", canvas);
        counter.spaceText = UI<Text>("Prompt", canvas);
        counter.spaceText.text = "PRESS SPACE TO START";
        Transform watch = UI<Image>("Stopwatch", canvas).transform;
        // Dial before Hand, so Hand is the stopwatch's child 1, whose z angle Show prints.
        UI<Image>("Dial", watch);
        UI<Image>("Hand", watch);
        counter.stopwatch = watch.gameObject;
        counter.p1score = UI<Text>("P1 Score", canvas).gameObject;
        counter.p2score = UI<Text>("P2 Score", canvas).gameObject;
        counter.p1score.GetComponent<Text>().text = counter.p2score.GetComponent<Text>().text = "0";
        counter.winImage = UI<Image>("Win Image", canvas).gameObject;
        counter.winImage1 = new Sprite { name = "winImage1" };
        counter.winImage2 = new Sprite { name = "winImage2" };
        counter.music = new AudioClip();

        // One array of three faces, shared by both players.
        Material[] faces = { new Material { name = "face 1" }, new Material { name = "face 2" }, new Material { name = "face 3" } };
        for (int i = 0; i < 2; i++)
        {
            GameObject player = new GameObject("Player " + (i + 1)) { tag = "Player" };
            // i * 8 - 4 puts Player 1 at x = -4 and Player 2 at x = 4.
            player.transform.position = new Vector3(i * 8 - 4, 0, 0);
            PlayerMovement movement = player.AddComponent<PlayerMovement>();
            movement.topPrefab = top;
            movement.coinPrefab = coin;
            movement.maxDist = 6;
            movement.focusedHandMat = new Material { name = "focused hand" };
            movement.openHandMat = new Material { name = "open hand" };
            movement.focusedHead = new Material { name = "focused" };
            movement.worriedHead = new Material { name = "worried" };
            movement.faces = faces;
            player.AddComponent<LineRenderer>().material = new Material();
            player.AddComponent<SphereCollider>();
            // Head is made first, so it is the player's child 0. Face sits under it at z = -0.4.
            Part("Face", Part("Head", player.transform, new Vector3(0, 1.5f, 0)), new Vector3(0, 0, -0.4f));
            Part("Left Hand", player.transform, new Vector3(-0.6f, 1, 0));
            Part("Right Hand", player.transform, new Vector3(0.6f, 1, 0));
            Part("Body", player.transform, new Vector3(0, 0.5f, 0));
        }

        new GameObject("Coin Spawner").AddComponent<coinSpawner>().coinPrefab = coin;
        // Four spawn points at x = ±4 and z = 3 or -5, each holding the coin prefab for
        // RespawnCoin.
        foreach (Vector3 at in new[] { new Vector3(-4, 0, 3), new Vector3(4, 0, 3), new Vector3(-4, 0, -5), new Vector3(4, 0, -5) })
        {
            GameObject spawn = new GameObject("Coin Spawn") { tag = "Coin Spawn" };
            spawn.transform.position = at;
            spawn.AddComponent<RespawnCoin>().coinPrefab = coin;
        }
    }

    /// <summary>
    /// A blank placeholder for a drawn part.
    /// </summary>
    static Transform Part(string name, Transform parent, Vector3 localPosition)
    {
        // Each part gets a MeshRenderer with no material, which Show reports as "plain".
        Transform part = new GameObject(name).AddComponent<MeshRenderer>().transform;
        part.SetParent(parent);
        part.localPosition = localPosition;
        return part;
    }

    /// <summary>
    /// Gives the object a RectTransform in place of its Transform and parents it keeping its world
    /// position.
    /// </summary>
    static T UI<T>(string name, Transform parent) where T : Component, new()
    {
        GameObject ui = new GameObject(name);
        ui.AddComponent<RectTransform>().SetParent(parent);
        return ui.AddComponent<T>();
    }
}
