/*
 * Gives objects one unit-square mesh, built on the first call and reused afterwards, and points
 * each object's mesh filter, renderer texture and collider, if present, at it. Because mesh and
 * material are shared, changing either shows on every object using them.
 */
using UnityEngine;

public class PlaneBuilder
{
    private static Mesh sharedMesh;

    /// <summary>
    /// The target needs a MeshFilter and MeshRenderer, since both lookups are dereferenced without
    /// a null check.
    /// </summary>
    public static void AttachPlaneMesh(GameObject targetObject, Texture2D texture, bool startTransparent)
    {
        // Create the mesh if it doesn't already exist
        if (null == sharedMesh)
        {
            sharedMesh = new Mesh();
            // The name comes from whichever object triggered the build.
            sharedMesh.name = targetObject.name + "BillboardPlane";

            // Generate everything not specific to a particular flower
            // Goes sideways (x) and up/down (y) by default (rotate the flower / contained mesh to get it laying down tho)
            Vector3[] vertices = new Vector3[4];
            // A 1x1 square centered on the local origin in the XY plane, corners ordered top-left,
            // top-right, bottom-right, bottom-left.
            vertices[0].x = -0.5f; vertices[0].y = 0.5f; vertices[0].z = 0.0f;
            vertices[1].x = 0.5f; vertices[1].y = 0.5f; vertices[1].z = 0.0f;
            vertices[2].x = 0.5f; vertices[2].y = -0.5f; vertices[2].z = 0.0f;
            vertices[3].x = -0.5f; vertices[3].y = -0.5f; vertices[3].z = 0.0f;
            sharedMesh.vertices = vertices;

            // Normalized vectors for everything (looking at the plane)
            Vector3[] normals = new Vector3[4];
            normals[0].x = 0.0f; normals[0].y = 0.0f; normals[0].z = 1.0f;
            normals[1].x = 0.0f; normals[1].y = 0.0f; normals[1].z = 1.0f;
            normals[2].x = 0.0f; normals[2].y = 0.0f; normals[2].z = 1.0f;
            normals[3].x = 0.0f; normals[3].y = 0.0f; normals[3].z = 1.0f;
            sharedMesh.normals = normals;

            // Reverse-y texture coordinates 
            Vector2[] uvs = new Vector2[4];
            // u is mirrored, with the left corners at 1 and the right corners at 0, while v runs
            // from 1 at the top to 0 at the bottom.
            uvs[0].x = 1; uvs[0].y = 1;
            uvs[1].x = 0; uvs[1].y = 1;
            uvs[2].x = 0; uvs[2].y = 0;
            uvs[3].x = 1; uvs[3].y = 0;
            sharedMesh.uv = uvs;

            // CW triangles, from top left corner (entire plane consists of top-left & bottom right triangles
            int[] triangles = new int[6];
            // Two triangles share the diagonal from corner 0 to corner 2 and together cover the
            // square.
            triangles[0] = 2; triangles[1] = 1; triangles[2] = 0;
            triangles[3] = 0; triangles[4] = 3; triangles[5] = 2;
            sharedMesh.triangles = triangles;
        }

        // Point to the plane mesh
        ((targetObject.GetComponent(typeof(MeshFilter))) as MeshFilter).mesh = sharedMesh;

        // Set the texture on the target's material.
        (targetObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer).sharedMaterial.mainTexture = texture;

        // Set the mesh collider smesh too.
        MeshCollider collider = targetObject.GetComponent(typeof(MeshCollider)) as MeshCollider;
        if (null != collider)
        {
            collider.sharedMesh = sharedMesh;
        }
    }
}
