/*
 * Runs the enemy waves of one room of the hack & slash minigame, one wave at a time.
 * MinigameHackNSlash calls Init once, then Unlock and Activate. Update then steps through the
 * waves every frame while the room is active. After the last wave is cleared, the room hands
 * control back through OnRoomComplete. Enemies stay hidden from Init until their own wave
 * activates.
 */
using UnityEngine;
using System.Collections.Generic;

// class used for hack & slash like minigames
[System.Serializable]
public class HackNSlashRoom : MonoBehaviour
{
    /// <summary>
    /// A wave counts as over only when its enemies list is empty. The back-reference set in Init
    /// lets each enemy reach the wave it belongs to.
    /// </summary>
    [System.Serializable]
    public class EnemyWave
    {
        public List<HackNSlashEnemy> enemies = new List<HackNSlashEnemy>();
        public bool isActive = false;

        public bool IsOver { get { return enemies.Count == 0; } }

        /// <summary>
        /// Hides every enemy and links it to this wave and the minigame. A wave with no enemies is
        /// over as soon as it is activated.
        /// </summary>
        public void Init(MinigameHackNSlash minigame)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                enemies[i].wave = this;
                enemies[i].gameObject.SetActive(false);
                enemies[i].minigame = minigame;
            }
        }

        public void Activate()
        {
            isActive = true;
            for (int i = 0; i < enemies.Count; i++)
            {
                enemies[i].gameObject.SetActive(true);
                enemies[i].Activate();
            }
        }
    }

    public Collider2D entranceDoor;
    public Collider2D exitDoor;
    private MinigameHackNSlash minigame;

    public GameObject wallsParent;

    public float activationDistance = 2f;
    [HideInInspector]
    public bool isActive;

    public EnemyWave[] enemyWaves;
    private int currentWaveIndex;

    public void Init(MinigameHackNSlash minigameHS)
    {
        // The entrance collider stays off until Activate. Rooms with no entrance door are allowed.
        if (entranceDoor != null)
            entranceDoor.enabled = false;

        minigame = minigameHS;
        // The walls stay hidden until the minigame calls Unlock for this room.
        wallsParent.gameObject.SetActive(false);

        for (int i = 0; i < enemyWaves.Length; i++) {
            enemyWaves[i].Init(minigame);
        }
    }

    public void Unlock()
    {
        wallsParent.gameObject.SetActive(true);
    }

    public void Activate()
    {
        if (entranceDoor != null)
            entranceDoor.enabled = true;
        isActive = true;
    }

    public void Complete()
    {
        // exitDoor has to be assigned here. Its collider is turned off before the minigame moves
        // on to the next room.
        exitDoor.enabled = false;
        minigame.OnRoomComplete(this);
        isActive = false;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// With two waves: the first call only activates wave 0 and returns. Once wave 0 is empty, the
    /// index becomes 1 and wave 1 activates in the same frame. Once wave 1 is empty, the index
    /// becomes 2 and Complete runs. enemyWaves must hold at least one wave.
    /// </summary>
    private void HandleWaves()
    {
        EnemyWave currentWave = enemyWaves[currentWaveIndex];

        if (!currentWave.isActive) {
            currentWave.Activate();
            return;
        }

        if (currentWave.IsOver) {
            if (++currentWaveIndex < enemyWaves.Length) {
                currentWave = enemyWaves[currentWaveIndex];
                currentWave.Activate();
            } else {
                Complete();
            }
        }
    }

    private void Update()
    {
        // Complete clears isActive, so wave handling stops after the last wave.
        if (!isActive)
            return;

        HandleWaves();
    }
}
