/*
 * Builds a flat grid mesh once at startup, then lifts its vertices to Perlin noise heights for a
 * chosen chunk offset. Start takes the grid size and seed from its own fields or, if a
 * TerrainController is attached, from that controller. It builds the mesh through CreateMesh and
 * hands it to the renderer and collider. CreateGrouned later rewrites only the y values in
 * VertexList, so it depends on CreateMesh having filled that list with (SizeX+1)*(SizeY+1) entries
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerlinNoiseTerrain : MonoBehaviour
{
    [SerializeField] private TerrainController TerrainController;
    [SerializeField] private int SizeX;
    [SerializeField] private int SizeY;
    [SerializeField] private int Seed;
    [SerializeField] private float Persistance;
    [SerializeField] private int Octave;
    [SerializeField] private MeshFilter MeshFilter;
    [SerializeField] private MeshRenderer MeshRenderer;
    [SerializeField] private Material TerrianMaterial;
    [SerializeField] private MeshCollider MeshCollider;


    [SerializeField] private int OffsetX;
    [SerializeField] private int OffsetY;

    /// <summary>
    /// Created in Start and sampled by CreateGrouned, so CreateGrouned must not run before Start.
    /// </summary>
    private PerlinNoise.PerlinNoiseGenerator PerlinNoiseGenerator;


    /// <summary>
    /// Row-major vertex grid: CreateMesh fills it and CreateGrouned edits its y values in place.
    /// </summary>
    private List<Vector3> VertexList;
    private List<Vector2> UvList;
    private List<int> IndexList;
    private List<Color> VertexColorList;

    // Start is called before the first frame update
    void Start()
    {
        if (TerrainController == null)
        {
            PerlinNoiseGenerator = new PerlinNoise.PerlinNoiseGenerator(SizeX, SizeY, Seed);
        }
        else
        {
            // With a controller, the controller's vertex counts and seed override the serialized
            // SizeX, SizeY and Seed, so this mesh matches the controller's grid.
            PerlinNoiseGenerator = new PerlinNoise.PerlinNoiseGenerator(TerrainController.VertexNumX, TerrainController.VertexNumY, TerrainController.Seed);
            SizeX = TerrainController.VertexNumX;
            SizeY = TerrainController.VertexNumY;
        }

        // int.MaxValue marks that no offset has been generated yet, so the first CreateGrouned
        // call with an ordinary offset passes the equality check and builds heights.
        OffsetX = int.MaxValue;
        OffsetY = int.MaxValue;
        MeshFilter.mesh = CreateMesh();
        MeshRenderer.material = TerrianMaterial;
        MeshCollider.sharedMesh = MeshFilter.mesh;

        if(TerrainController != null)
        {
            TerrianMaterial.SetTexture("_DetailAlbedoMap", TerrainController.GroundTexture);
        }

        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void CreateGrouned(int offsetX = 0, int offsetY = 0)
    {
        // Skips the rebuild when the requested offset is the one already applied.
        if(OffsetX == offsetX && OffsetY == offsetY) return;

        OffsetX = offsetX;
        OffsetY = offsetY;

        float persistance = TerrainController == null ? Persistance : TerrainController.Persistance;
        int octave = TerrainController == null ? Octave : TerrainController.Octave;

        for (int y = 0; y < SizeY + 1; ++y)
        {
            for (int x = 0; x < SizeX + 1; ++x)
            {
                // Scaling the offset by SizeX makes neighbouring chunks share their border
                // samples. With SizeX = 16, x = 16 at offset 0 and x = 0 at offset 1 both sample
                // column 16.
                float value = PerlinNoiseGenerator.GetValueOctave(x + offsetX * SizeX, y + offsetY * SizeY, octave, persistance);
                
                // Vertex (x, y) sits at y*(SizeX+1)+x. With SizeX = 4 a row holds 5 vertices, so
                // (2, 1) is index 7.
                Vector3 tmpVertex = VertexList[y * (SizeX + 1) + x];
                tmpVertex.y = value;

                if (TerrainController != null)
                {
                    // Reshapes the noise with the controller's coefficient. A value of 0.8 gives
                    // 0.3² × 0.8 = 0.072 times HeightCoeff, and 0.5 gives a height of 0.
                    float coord = tmpVertex.y - 0.5f;
                    tmpVertex.y = coord * coord * value * TerrainController.HeightCoeff;
                }

                VertexList[y * (SizeX + 1) + x] = tmpVertex;
            }
        }
        // The whole array is assigned back because Mesh.vertices hands out a copy. Tangents,
        // normals and bounds are then recomputed for the new heights.
        MeshFilter.mesh.vertices = VertexList.ToArray();
        MeshFilter.mesh.RecalculateTangents();
        MeshFilter.mesh.RecalculateNormals();
        MeshFilter.mesh.RecalculateBounds();
        MeshCollider.sharedMesh = MeshFilter.mesh;
    }

    private Mesh CreateMesh()
    {
        if (VertexList != null)
        {
            VertexList.Clear();
        }
        else
        {
            VertexList = new List<Vector3>();
        }

        if (UvList != null)
        {
            UvList.Clear();
        }
        else
        {
            UvList = new List<Vector2>();
        }

        for (int y = 0; y < SizeY + 1; ++y)
        {
            for (int x = 0; x < SizeX + 1; ++x)
            {
                // Positions run from -0.5 to 0.5 on x and z so the mesh is centred on its
                // transform, while UVs run from 0 to 1. SizeX and SizeY must be positive because
                // they are divisors.
                VertexList.Add(new Vector3((1.0f / SizeX) * x - 0.5f, 0, (1.0f / SizeY) * y - 0.5f));
                UvList.Add(new Vector2((1.0f / SizeX) * x, (1.0f / SizeY) * y));
            }
        }
        
        

        if (IndexList != null)
        {
            IndexList.Clear();
        }
        else
        {
            IndexList = new List<int>();
        }

        int numX = SizeX;
        int numY = SizeY;

        for (int y = 0; y < numY; ++y)
        {
            for (int x = 0; x < numX; ++x)
            {
                // tmp1 and tmp2 are the lower corners of cell (x, y), and tmp3 and tmp4 are the
                // corners one row up. Both triangles are listed clockwise when seen from above,
                // which Unity treats as the front face, so the surface faces +y.
                int tmp1 = y * (SizeX + 1) + x;
                int tmp2 = tmp1 + 1;
                int tmp3 = (y + 1) * (SizeX + 1) + x;
                int tmp4 = tmp3 + 1;

                IndexList.Add(tmp3);
                IndexList.Add(tmp4);
                IndexList.Add(tmp1);

                IndexList.Add(tmp1);
                IndexList.Add(tmp4);
                IndexList.Add(tmp2);
            }
        }

        Mesh work_mesh = new Mesh();
        work_mesh.vertices = VertexList.ToArray();
        work_mesh.uv = UvList.ToArray();
        work_mesh.triangles = IndexList.ToArray();
        work_mesh.RecalculateNormals();
        work_mesh.RecalculateTangents();
        work_mesh.RecalculateBounds();
        return work_mesh;
    }
}
