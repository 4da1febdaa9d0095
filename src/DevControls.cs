using UnityEngine;

/// <summary>
/// Has empty Start and Update methods, so attaching it has no effect.
/// </summary>
public class DevControls : MonoBehaviour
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
