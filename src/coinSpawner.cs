/*
 * At start, creates one coin at each object tagged "Coin Spawn". Each coin is parented to its
 * spawn so the pickup code can flag that spawn's RespawnCoin.
 */
using System.Collections.Generic;
using UnityEngine;


public class coinSpawner : MonoBehaviour
{
    public GameObject coinPrefab;
    public List<GameObject> coinSpawns = new List<GameObject>();


    // Start is called before the first frame update
    void Start()
    {
        GameObject[] foundSpawns = GameObject.FindGameObjectsWithTag("Coin Spawn");

        foreach (GameObject spawn in foundSpawns)
        {
            coinSpawns.Add(spawn);
            
            GameObject coin = Instantiate(coinPrefab, spawn.transform.position, Quaternion.identity);
 
            coin.transform.SetParent(spawn.transform);       
        }
    }
}
