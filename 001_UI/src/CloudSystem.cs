/*
 * Moves the object at a constant velocity along its local axes every frame; MoveClouds sets that
 * velocity and, when it has no z part, rounds the z position to a whole number.
 */
using UnityEngine;
public class CloudSystem : MonoBehaviour 
{
    private Vector3 m_Direction = Vector3.zero;

    void Start () 
    {
        
    }

    public void MoveClouds(Vector3 direction)
    {
        m_Direction = direction;

        if (Mathf.Approximately(m_Direction.z, 0))
        {
            var position = transform.position;
            position.z = Mathf.Round(position.z);
            transform.position = position;
        }
    }

    void Update ()
    {
        transform.Translate(m_Direction * Time.deltaTime);
    }
}
