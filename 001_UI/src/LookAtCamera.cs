using UnityEngine;

public class LookAtCamera : MonoBehaviour 
{
    private Camera cameraToLookAt;

    private GameObject myContainer;

    // Use this for initialization
    private void Awake()
    {
        if (cameraToLookAt == null)
        {
            cameraToLookAt = Camera.main;
        }

        // The anchor is a child at this object's position, so it moves and is destroyed with it.
        // The sprite is aimed at the anchor offset against the camera's facing, so it lies
        // parallel to the camera's view plane.
        myContainer = new GameObject();
        myContainer.name = "GRP_" + gameObject.name;
        myContainer.transform.position = gameObject.transform.position;
        myContainer.transform.SetParent(transform);
    }

    private void Update()
    {
        transform.LookAt(myContainer.transform.position + cameraToLookAt.transform.rotation * Vector3.back,
        cameraToLookAt.transform.rotation * Vector3.up);
    }
}
