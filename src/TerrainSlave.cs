/*
 * One terrain chunk that rebuilds its mesh heights and road texture whenever it is moved to a
 * different chunk coordinate. Init must run first, because Move and CreateGround use the
 * components and controller it caches. The controller supplies all height and texture data through
 * SetHeight and CreateRoadTexture.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(MeshRenderer))]
public class TerrainSlave : MonoBehaviour
{
    MeshFilter Filter;
    MeshCollider Collider;
    MeshRenderer Renderer;
    TerrainController Controller;
    Texture2D RoadTexture;

    /// <summary>
    /// int.MaxValue means nothing has been generated yet, so the first Move always rebuilds.
    /// </summary>
    int OffsetX = int.MaxValue;
    int OffsetZ = int.MaxValue;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init(Mesh mesh, Material material, Texture2D texture, TerrainController controller)
    {
        Filter = GetComponent<MeshFilter>();
        Collider = GetComponent<MeshCollider>();
        Renderer = GetComponent<MeshRenderer>();

        Filter.mesh = mesh;
        Collider.sharedMesh = mesh;
        RoadTexture = new Texture2D(256, 256);
        RoadTexture.wrapMode = TextureWrapMode.Clamp;
        // Copying the material gives each chunk its own _RoadTex binding, since every chunk has a
        // different road texture.
        Renderer.material = new Material(material);
        Renderer.material.SetTexture("_RoadTex", RoadTexture);
        Controller = controller;
    }

    public void Move(int x, int z, bool forceUpdate = false)
    {
        if (forceUpdate == false && (OffsetX == x && OffsetZ == z)) return;
        OffsetX = x;
        OffsetZ = z;
        CreateGround();
    }

    public void CreateGround()
    {
        // Order matters: position first, then read the vertices and let the controller fill
        // heights and road pixels. The vertices are written back before bounds, normals and
        // tangents are recomputed.
        PositionUpdate();

        Mesh work_mesh = Filter.mesh;
        Vector3[] vertex = work_mesh.vertices;
        Controller.SetHeight(OffsetX, OffsetZ, ref vertex);
        Controller.CreateRoadTexture(OffsetX, OffsetZ, ref RoadTexture);
        work_mesh.vertices = vertex;
        work_mesh.RecalculateBounds();
        work_mesh.RecalculateNormals();
        work_mesh.RecalculateTangents();

        Filter.mesh = work_mesh;
        Collider.sharedMesh = work_mesh;
    }

    public void PositionUpdate()
    {
        Vector3 position = new Vector3();
        position.x = OffsetX * Controller.ChankScaleX;
        position.z = OffsetZ * Controller.ChankScaleZ;
        position.y = transform.position.y;
        this.transform.position = position;
        // Scaling by the chunk size stretches the unit mesh, which spans -0.5 to 0.5, over exactly
        // one chunk.
        transform.localScale = new Vector3(Controller.ChankScaleX, Controller.Height, Controller.ChankScaleZ);
    }
}
