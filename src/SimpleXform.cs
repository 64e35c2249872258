/*
 * Moves and rotates its object at per-second rates within a time window.
 */
using UnityEngine;

public class SimpleXform : MonoBehaviour {
    public float wait = 0.0f;
    public float sec = 0.0f;
    public Vector3 offset = Vector3.zero;
    public Vector3 rotate = Vector3.zero;
    float timeSam = 0.0f;

    // Update is called once per frame
    void Update() {
        float dt = Time.deltaTime;
        // sec > 0 moves while wait < time < wait + sec; sec 0 moves indefinitely after wait;
        // negative sec never moves.
        if (sec > 0.0f && timeSam > wait && timeSam < wait + sec ||
            sec == 0.0f && timeSam > wait) {
            transform.Translate(dt * offset.x, dt * offset.y, dt * offset.z);
            transform.Rotate(dt * rotate.x, dt * rotate.y, dt * rotate.z);
        }
        timeSam += dt;
    }
}
