/*
 * Bobs a coin's first child up and down, with a phase set by the coin's world position.
 */
using UnityEngine;

public class CoinMovement : MonoBehaviour
{
    void Update()
    {
        float phase = transform.position.x + transform.position.z;

        transform.GetChild(0).transform.localPosition = (transform.up * Mathf.Sin(Time.time + phase) * 0.2f);
    }
}
