/*
 * Raises a material's _Fill value from 0 toward 1 at speed per second, restarting from 0 on each E
 * press.
 */
using UnityEngine;

public class Blood : MonoBehaviour {
    private float cur, target;
    private Material mat;
    [SerializeField]
    private float speed;
    
    private void Awake() {
        mat = GetComponent<MeshRenderer>().material;
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.E)) {
            cur = 0;
            target = 1;
        }

        cur = Mathf.MoveTowards(cur, target, speed * Time.deltaTime);
        mat.SetFloat("_Fill", cur);
    }
}
