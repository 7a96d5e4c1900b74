/*
 * Passes clicks on this separate collider object to its assigned Obstacle, which also uses the
 * Obstacle property to find its neighbors.
 */
using UnityEngine;

public class NodeCollider : MonoBehaviour
{
    Obstacle obstacle;

    public void Start()
    {
    }

    public void Update()
    {
    }

    public void OnMouseDown()
    {
        obstacle.OnMouseDown();
    }

    public Obstacle Obstacle
    {
        get
        {
            return obstacle;
        }

        set
        {
            obstacle = value;
        }
    }
}
