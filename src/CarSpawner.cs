using System.Collections.Generic;
using UnityEngine;

public class CarSpawner : MonoBehaviour
{
    public static CarSpawner singleton;
    public GameObject botPrefab;
    public float horizontalSpace = 3;
    public List<AI_Car> botList;

    void Awake()
    {
        if (singleton == null)
        {
            singleton = this;
        }
        else
        {
            Destroy(this);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The menu's number of bots, in a row along this spawner's right axis as PlayerSpawner lays out the players.
        for (int i = 0; i < GameMaster.singleton.amountOfStartingCars; i++)
        {
            GameObject bot = Instantiate(botPrefab, this.transform.position + (this.transform.right * i * horizontalSpace), Quaternion.identity);
            botList.Add(bot.GetComponent<AI_Car>());
        }
    }
}
