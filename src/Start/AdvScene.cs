using RAT;
using UnityEngine;

/// <summary>
/// The "AdvSample" adventure scene: the player character on start point 0, a third-person main
/// camera, an unlock trigger ahead (+z: the up arrow), a save point to the right (+x: the right
/// arrow) and the start tutorial.
/// </summary>
public static class AdvScene
{
    /// <summary>Compose the scene (Host.AddScene calls it when the scene loads).</summary>
    public static void Compose()
    {
        // The setting first: the character's OnEnable resets the camera, which reads it.
        RatSceneSetting setting = new GameObject("SceneSetting").AddComponent<RatSceneSetting>();

        GameObject cameraObj = new GameObject("Main Camera");
        cameraObj.tag = "MainCamera";
        cameraObj.AddComponent<Camera>();
        cameraObj.transform.position = new Vector3(0f, 3f, -6f);
        cameraObj.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
        setting.playerCamera = cameraObj.AddComponent<RatTpsCamera>();

        new GameObject("StartPoint0").AddComponent<RatStartPoint>().startPointId = 0;

        GameObject player = Solid("Player", Vector3.zero, new Vector3(1f, 2f, 1f));
        player.AddComponent<RatTriggerSource>();
        player.AddComponent<Rat3DAdvSampleChara>();
        setting.playerCharacter = player;

        // The trigger opens the way: the wall goes, the bridge comes.
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0f, 0f, 6f);
        GameObject bridge = new GameObject("Bridge");
        bridge.transform.position = new Vector3(0f, 0f, 8f);
        bridge.SetActive(false);
        RatUnlockTrigger trigger = Solid("UnlockTrigger", new Vector3(0f, 0f, 4f), new Vector3(2f, 2f, 1f)).AddComponent<RatUnlockTrigger>();
        trigger.hideObjects = new[] { wall };
        trigger.showObjects = new[] { bridge };

        Solid("SavePoint1", new Vector3(4f, 0f, 0f), new Vector3(1f, 2f, 1f)).AddComponent<RatSavePoint>().startPointId = 1;

        new GameObject("Tutorial").AddComponent<Rat3DAdvSampleTutorial>();
    }

    /// <summary>An object at _position with a box collider of _size (triggers and the character).</summary>
    private static GameObject Solid(string _name, Vector3 _position, Vector3 _size)
    {
        GameObject obj = new GameObject(_name);
        obj.transform.position = _position;
        obj.AddComponent<BoxCollider>().size = _size;
        return obj;
    }
}
