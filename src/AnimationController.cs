using UnityEngine;

public class AnimationController : MonoBehaviour
{
    // Start is called before the first frame update
    public MovmentController movmentController;
    /// <summary>
    /// Looks up the MovmentController on this same GameObject, replacing any reference set in the
    /// inspector.
    /// </summary>
    void Start()
    {
        movmentController = GetComponent<MovmentController>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
