/*
 * Destroys its own object once no level is loading and a main camera exists.
 */
using UnityEngine;
using uLink;

public class LoadingScreen : uLink.MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        if (!Application.isLoadingLevel && Camera.main)
        {
            Destroy(gameObject);
        }
    }
}
