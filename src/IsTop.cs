using UnityEngine;

/// <summary>
/// Empty marker: collision code checks for this component to tell a top from other bodies.
/// </summary>
public class IsTop : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
