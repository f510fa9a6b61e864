/*
 * Runs a chain of hack & slash rooms. Start gathers the child rooms in hierarchy order and
 * initialises them. OnInit picks the first room and prepares the operative from actors[0].
 * OnMinigameStart unlocks and activates the first room. After each room completes, the camera is
 * unlocked and Update scrolls it toward the next room, which locks the camera and activates when
 * the camera comes close. The last room finishes the minigame.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameHackNSlash : Minigame
{
    public List<HackNSlashRoom> rooms = new List<HackNSlashRoom>();

    private HackNSlashRoom previousRoom;
    private HackNSlashRoom currentRoom;

    [HideInInspector]
    public HackNSlashOperative operative;
    [HideInInspector]
    public new Camera camera;

    /// <summary>
    /// started gates Update. The camera starts locked, so nothing scrolls in the first room.
    /// cameraSpeed is in units per second.
    /// </summary>
    private bool started;
    private bool cameraLocked = true;
    private float cameraSpeed = 5;

    private bool complete;

    // Start is called before the first frame update
    private void Start()
    {
        HackNSlashRoom[] foundRooms = transform.GetComponentsInChildren<HackNSlashRoom>();
        // Found rooms are appended to the list and initialised in hierarchy order.
        for (int i = 0; i < foundRooms.Length; i++) {
            rooms.Add(foundRooms[i]);
            foundRooms[i].Init(this);
        }

        camera = M.CM.gameplayCamera;
    }

    public override void OnInit(string[] actors, string animaName, string txt)
    {
        //Init rooms
        if (rooms.Count > 0) {
            currentRoom = rooms[0];
        }

        //Init operative
        if (actors.Length < 1) {
            M.DM.LogTimelineError("Minigame Hack N Slash has to have defined operative", name);
            return;
        }

        InitOperative(actors[0]);
    }

    private void InitOperative(string name)
    {
        GameObject operativeGO = null;
        string operativeName = name;

        // The operative must already be spawned under the given name. If it lacks a
        // HackNSlashOperative, one is added.
        if (M.LM.spawnedActors.ContainsKey(operativeName))
            operativeGO = M.LM.spawnedActors[operativeName];
        else {
			M.DM.LogTimelineError("Minigame Hack N Slash operative has to be spawned", operativeName);
            return;
        }

        operative = operativeGO.GetComponent<HackNSlashOperative>();
        if (operative == null)
            operative = operativeGO.AddComponent<HackNSlashOperative>();

        operative.minigame = this;
    }

    public override void OnMinigameStart()
    {
        base.OnMinigameStart();

        started = true;
        if (currentRoom != null) {
            currentRoom.Unlock();
            currentRoom.Activate();
        }

        if (operative != null)
            operative.Activate();
    }

    public override void OnMinigameFinish()
    {
        // Does not call the base, so the object stays active. Setting complete stops Update.
        complete = true;
        operative.Deactivate();
        onSuccess?.Invoke();

        if (timelineEvent != null) {
            timelineEvent.Finish();
            M.UI.gamePlayMenu.skipButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// With rooms A, B, C: completing A only stores it as previous and makes B current. Completing
    /// B destroys A. Completing C destroys B, finds no next room and finishes. The completed room
    /// is kept so MoveCamera can take its direction from it.
    /// </summary>
    public void OnRoomComplete(HackNSlashRoom room)
    {
        if (previousRoom != null)
            Destroy(previousRoom.gameObject);
        previousRoom = room;
        currentRoom = GetNextRoom(room);

        if (currentRoom != null) {
            UnlockCamera();
            currentRoom.Unlock();
        } else
            OnMinigameFinish();
    }

    private HackNSlashRoom GetNextRoom(HackNSlashRoom room)
    {
        // FindIndex gives -1 for an unknown room, which makes the next index 0.
        int roomIndex = rooms.FindIndex(r => r == room);
        if (rooms.Count > roomIndex + 1)
            return rooms[roomIndex + 1];
        return null;
    }

    public void LockCamera()
    {
        // Centres the scene camera on the current room at the current scene scale.
        M.CM.MoveSceneCamera(currentRoom.transform.position, M.CM.SceneScale, 1f, null);
        cameraLocked = true;
    }

    public void UnlockCamera()
    {
        cameraLocked = false;
    }

    private void MoveCamera()
    {
        // The camera moves along the direction from the previous room to the current one. It
        // advances only while the operative is to the right of it, so the player pulls it along.
        // At 60 fps a step is about 5/60 units.
        Vector2 direction = (currentRoom.transform.position - previousRoom.transform.position).normalized;

        if (operative.transform.position.x - camera.transform.position.x <= 0)
            return;

        Vector2 step = direction * cameraSpeed * Time.deltaTime;

        camera.transform.Translate(step);
    }

    private void HandleRoomActivation()
    {
        if (currentRoom.isActive)
            return;

        // The distance is measured in 2D between the room and the camera, e.g. within 2 units by
        // default.
        if (Vector2.Distance(currentRoom.transform.position, camera.transform.position) <= currentRoom.activationDistance) {
            LockCamera();
            currentRoom.Activate();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (!started || complete)
            return;
        
        if (!cameraLocked)
            MoveCamera();

        HandleRoomActivation();
    }
}
