using UnityEngine;

public class MovieController : MonoBehaviour
{
    public IMovieListener movieListener;

    bool hasStarted;

    public void SetListener(IMovieListener listener)
    {
        movieListener = listener;
    }

    // Use this for initialization
    void Start ()
    {
        if (Globals.Instance.deployment != Globals.DeploymentType.AmazonKindle)
        {
            Destroy(gameObject);
        }
    }
    
    // Update is called once per frame
    void Update ()
    {
    }
}
