/*
 * Takes a beat from the pool for each reported hit, picks the prefab by hit quality, and sets the
 * beat's speed, start and target so Beat can move itself. On player reset it returns Beat objects
 * found under the bar's centre object, inactive ones included, to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeatSpawner : MonoBehaviour
{
    [SerializeField]
    private BattleBar m_bar;

    [SerializeField]
    private GameObject[] m_beatPrefabs;

    [SerializeField]
    private float m_speed;
    
    void Start ()
    {
        MessageSystem.Receive(Message.ResetPlayers, OnPlayerReset);
    }

    void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ResetPlayers, OnPlayerReset);
    }

    public void Spawn(GameData.HitQuality quality)
    {
        // Quality maps to prefab index value minus one, clamped: value 1 gives prefab 0, value 0
        // also gives 0, and values past the array give the last prefab.
        int index = (int)quality;
        index--;
        index = Mathf.Clamp(index, 0, m_beatPrefabs.Length - 1);

        GameObject beatObject = ObjectPool.Create(m_beatPrefabs[index]);
        // Parented without keeping world position, then placed on the spawner so the beat starts
        // exactly at its StartTransform.
        beatObject.transform.SetParent(transform, false);
        beatObject.transform.position = transform.position;

        Beat beat = beatObject.GetComponent<Beat>();
        beat.Speed = m_speed;
        beat.StartTransform = transform;
        beat.TargetTransform = m_bar.GetCentreObject().transform;
    }

    private void OnPlayerReset(object obj)
    {
        if (m_bar != null)
        {
            GameObject centreObject = m_bar.GetCentreObject();
            if (centreObject != null)
            {
                Beat[] beats = centreObject.GetComponentsInChildren<Beat>(true);
                if (beats != null)
                {
                    for (int i = 0; i < beats.Length; i++)
                    {
                        ObjectPool.Remove(beats[i].gameObject);
                    }
                }
            }
        }
    }
}
