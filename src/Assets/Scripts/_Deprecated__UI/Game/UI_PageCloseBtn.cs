using UnityEngine;

public class UI_PageCloseBtn : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
