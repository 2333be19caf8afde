using UnityEngine;

/// <summary>
/// Sits on a coin spawn: once a pickup sets countdown, waits delay seconds, then puts a new coin at
/// the spawn and parents it there so the next pickup signals this spawn again.
/// </summary>
public class RespawnCoin : MonoBehaviour
{
    public GameObject coinPrefab;
    public float delay = 5;
    public bool countdown = false;

    private float waited;

    void Update()
    {
        if (countdown)
        {
            waited += Time.deltaTime;
            if (waited >= delay)
            {
                GameObject coin = Instantiate(coinPrefab, transform.position, Quaternion.identity);
                coin.transform.SetParent(transform);
                countdown = false;
                waited = 0;
            }
        }
    }
}
