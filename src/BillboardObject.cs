/*
 * Turns the object to face the main camera around the vertical axis only, and bobs it up and down
 * above its spawn position using the shared master clock.
 */
using UnityEngine;

public class BillboardObject : MonoBehaviour
{
    protected Camera camRef;
    protected bool started;
    protected Vector3 startPos;
    public float floatingAmplitude = 0.5f;

    void OnLevelStarted() { started = true; }

    void Awake()
    {
        camRef = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        startPos = transform.position;

    }

    void Update()
    {

        Vector3 pointToLook = camRef.transform.position - transform.position;

        // freeze on the Y axis
        pointToLook.y = 0;
        pointToLook.Normalize();
        transform.LookAt(transform.position + pointToLook * 5, Vector3.up);

        // do floating effect
        transform.position = startPos + new Vector3(0, (1f + Mathf.Sin(TimeManager.Instance.MasterSource.TotalTime))*floatingAmplitude, 0);
    }


}
