/*
 * Keeps a square of reusable terrain chunks following a player across an unbounded height field.
 * Initialize reads the seed and height coefficient from SettingManager and chains a Perlin height
 * source into a TerrainGenerator with a road filter over it. It then instantiates
 * GenerateTerrainRange² prefabs and generates one shared ground texture. AllRecreateGround gives
 * each TerrainSlave its own mesh and forces a full rebuild; after that, Update finds the chunk
 * under the player every frame and tells each slave which chunk to show. Slaves call back into
 * SetHeight and CreateRoadTexture, which map a chunk offset plus a local grid position into noise
 * space.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

public class TerrainController : MonoBehaviour
{
    public int GenerateTerrainRange;
    public int ChankScaleX;
    public int ChankScaleZ;
    public float Height;
    public float HeightCoeff;
    public float ParticleSizeX;
    public float ParticleSizeY;
    public int VertexNumX;
    public int VertexNumY;
    public float Persistance;
    public int Octave;
    public int Seed;

    public float RoadBaseHeight;
    public float RoadSlopeRange;

    public GameObject TerrainPrefab;
    public GameObject Player;
    public Vector2Int CentorPos;

    /// <summary>
    /// Height source built in Initialize; SetHeight samples it directly and RoadFilter wraps it.
    /// </summary>
    Terrain.TerrainGenerator TerrainGenerator;
    Terrain.PerlinValueGenerator PerlinValueGenerator;
    Terrain.RoadGenerateFilter RoadFilter;

    List<GameObject> Objects;
    List<Mesh> Meshes;
    /// <summary>
    /// One TerrainSlave per prefab instance, in the row-major order that UpdateGround's index
    /// assumes.
    /// </summary>
    List<TerrainSlave> Slaves;

    public int TextureSizeX;
    public int TextureSizeY;
    public Texture2D GroundTexture;
    public RawImage TextureImage;
    public Material BaseMaterial;

    Texture.TextureGenerator TextureGenerator;

    // Start is called before the first frame update
    void Start()
    {
        Initialize();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateGround();
    }

    private void UpdateGround(bool forceUpdate = false)
    {
        // Rounds the player position to the nearest chunk centre, since chunk k spans
        // k*ChankScaleX plus or minus half a chunk. With ChankScaleX = 100, x = 149 becomes 199 /
        // 100 = 1, and x = -149 becomes -199 / 100 = -1 because integer division truncates toward
        // zero.
        int playerPosX = Mathf.FloorToInt(Player.transform.position.x);
        int playerPosZ = Mathf.FloorToInt(Player.transform.position.z);

        if (playerPosX > 0) playerPosX += ChankScaleX / 2;
        else playerPosX -= ChankScaleX / 2;

        if (playerPosZ > 0) playerPosZ += ChankScaleZ / 2;
        else playerPosZ -= ChankScaleZ / 2;

        int generate_x = playerPosX / ChankScaleX;
        int generate_z = playerPosZ / ChankScaleZ;

        CentorPos.x = generate_x;
        CentorPos.y = generate_z;

        // Each slave index keeps a fixed position relative to the centre chunk. When the centre
        // moves, every slave gets a new target and rebuilds; otherwise Move returns early unless
        // forceUpdate is set.
        for (int y = 0; y < GenerateTerrainRange; ++y)
        {
            for(int x = 0; x < GenerateTerrainRange; ++x)
            {
                int index = GenerateTerrainRange * y + x;
                
                // With a range of 5, mid is 2 and offsets run -2..2. With an even range of 4 they
                // run -2..1, one more chunk behind than ahead.
                int mid = GenerateTerrainRange / 2;

                int generate_offset_x = x - mid;
                int generate_offset_z = y - mid;

                Slaves[index].Move(generate_offset_x + generate_x, generate_offset_z + generate_z, forceUpdate);
            }
        }
    }

    private void Initialize()
    {
        // SettingManager values replace the inspector's Seed and HeightCoeff before any generator
        // is built from them.
        Seed = SettingManager.Instance.Seed;
        HeightCoeff = SettingManager.Instance.HeightCoeff;

        TerrainGenerator = new Terrain.TerrainGenerator();
        PerlinValueGenerator = new Terrain.PerlinValueGenerator(Seed, Octave, Persistance);
        TerrainGenerator.AddGenerator(PerlinValueGenerator);

        RoadFilter = new Terrain.RoadGenerateFilter(TerrainGenerator);
        RoadFilter.SetBaseHeight(RoadBaseHeight);
        RoadFilter.SetHeightRange(RoadSlopeRange);

        Objects = new List<GameObject>();
        Slaves = new List<TerrainSlave>();
        Meshes = new List<Mesh>();

        for (int y = 0; y < GenerateTerrainRange; ++y)
        {
            for (int x = 0; x < GenerateTerrainRange; ++x)
            {
                // The prefab must carry a TerrainSlave component; each instance is parented to
                // this object.
                GameObject obj = GameObject.Instantiate(TerrainPrefab, this.transform);
                TerrainSlave slave = obj.GetComponent<TerrainSlave>();
                Objects.Add(obj);
                Slaves.Add(slave);
            }
        }

        // The texture must exist before AllRecreateGround, which passes it to every slave.
        GroundTexture = CreateGroundTexture();
        AllRecreateGround();
    }

    public void SetHeight(int offsetX, int offsetY, ref Vector3[] vector)
    {
        // Reapplied on every call, so changes to RoadBaseHeight and RoadSlopeRange made after
        // Initialize take effect on the next rebuild.
        RoadFilter.SetBaseHeight(RoadBaseHeight);
        RoadFilter.SetHeightRange(RoadSlopeRange);

        for (int y = 0; y < VertexNumY + 1; ++y)
        {
            for(int x = 0; x < VertexNumX + 1; ++x)
            {
                // Maps a grid vertex into noise space as (x / VertexNumX + offsetX) /
                // ParticleSizeX. Vertex VertexNumX of chunk k and vertex 0 of chunk k+1 therefore
                // sample the same point, so chunk borders meet.
                float work_x = (float)x / VertexNumX + offsetX;
                work_x *= (1 / ParticleSizeX);
                float work_y = (float)y / VertexNumY + offsetY;
                work_y *= (1 / ParticleSizeY);

                float Value = TerrainGenerator.GetHeight(work_x, work_y);
                float RoadValue = RoadFilter.GetHeight(work_x, work_y);
                // Where the road filter reports 0.5 or more, the terrain height is replaced by the
                // road's base height, which flattens the road.
                if(RoadValue >= 0.5f)
                {
                    Value = RoadFilter.BaseHeight;
                }

                
                // Centring on 0.5 and cubing keeps the sign, so values below 0.5 sink and values
                // above rise. For example, 0.7 gives 0.008 × HeightCoeff and 0.3 gives -0.008 ×
                // HeightCoeff, each then multiplied by Height.
                Value -= 0.5f;
                Value = HeightCoeff * Value * Value * Value;

                // The array must use CreateMeshVertexs' layout, row-major with VertexNumX + 1
                // vertices per row.
                vector[(VertexNumX + 1) * y + x].y = Value * Height;
            }
        }
    }

    public void CreateRoadTexture(int offsetX, int offsetY, ref Texture2D texture)
    {
        for(int y = 0; y < texture.height; ++y)
        {
            for(int x = 0; x < texture.width; ++x)
            {
                // Same chunk-to-noise mapping as SetHeight, applied to pixels instead of vertices,
                // so the grayscale road mask lines up with the flattened heights. Apply uploads
                // the pixels.
                float work_x = (float)x / texture.width + offsetX;
                work_x *= (1 / ParticleSizeX);
                float work_y = (float)y / texture.height + offsetY;
                work_y *= (1 / ParticleSizeY);

                float value = RoadFilter.GetHeight(work_x, work_y);

                Color col = new Color(value, value, value);

                texture.SetPixel(x, y, col);
            }
        }

        texture.Apply();
    }

    public void AllRecreateGround()
    {
        // Pushes the current Seed, Octave and Persistance into the height source, so calling this
        // method also regenerates everything after those fields change.
        PerlinValueGenerator.SetSeed(Seed);
        PerlinValueGenerator.Octave = Octave;
        PerlinValueGenerator.Persistance = Persistance;
        List<Vector3> vertexList;
        List<Vector2> uvList;
        List<int> indexList;

        CreateMeshVertexs(VertexNumX, VertexNumY, out vertexList, out uvList, out indexList);

        // Each slave needs its own Mesh because it rewrites its vertices independently; the lists
        // serve only as shared input. The forced UpdateGround at the end rebuilds every chunk even
        // when the centre is unchanged.
        foreach(TerrainSlave slave in Slaves)
        {
            Mesh mesh = CreateMesh(vertexList, uvList, indexList);
            slave.Init(mesh, BaseMaterial, GroundTexture, this);
        }

        UpdateGround(true);
    }

    private Texture2D CreateGroundTexture()
    {
        Texture2D texture = new Texture2D(TextureSizeX, TextureSizeY);
        Texture.TextureGenerator generator = new Texture.TextureGenerator(TextureSizeX, TextureSizeY);
        generator.Octave = 4;
        generator.Persistance = 0.8f;
        generator.SetBaseColor(222, 184, 135);
        Texture.Color[,] colors =generator.Create();

        for (int y = 0; y < colors.GetLength(1); ++y)
        {
            for (int x = 0; x < colors.GetLength(0); ++x)
            {
                Texture.Color col = colors[x, y];
                // Channels from the 0–255 generator are divided by 256, so 255 maps to about
                // 0.996.
                Color col2 = new Color(col.R / 256.0f, col.G / 256.0f, col.B / 256.0f, 1.0f);
                texture.SetPixel(x, y, col2);
            }
        }

        texture.Apply();

        
        return texture;
    }

    /// <summary>
    /// Produces the same centred (sizeX+1) × (sizeY+1) grid and clockwise triangle pairs as a flat
    /// unit mesh; both sizes must be positive.
    /// </summary>
    public static void CreateMeshVertexs(int sizeX, int sizeY, out List<Vector3> vertexList, out List<Vector2> uvList, out List<int> indexList)
    {
        vertexList = new List<Vector3>();
        uvList = new List<Vector2>();
        indexList = new List<int>();

        for (int y = 0; y < sizeY + 1; ++y)
        {
            for (int x = 0; x < sizeX + 1; ++x)
            {
                vertexList.Add(new Vector3((1.0f / sizeX) * x - 0.5f, 0, (1.0f / sizeY) * y - 0.5f));
                uvList.Add(new Vector2((1.0f / sizeX) * x, (1.0f / sizeY) * y));
            }
        }

        

        int numX = sizeX;
        int numY = sizeY;

        for (int y = 0; y < numY; ++y)
        {
            for (int x = 0; x < numX; ++x)
            {
                int tmp1 = y * (sizeX + 1) + x;
                int tmp2 = tmp1 + 1;
                int tmp3 = (y + 1) * (sizeX + 1) + x;
                int tmp4 = tmp3 + 1;

                indexList.Add(tmp3);
                indexList.Add(tmp4);
                indexList.Add(tmp1);

                indexList.Add(tmp1);
                indexList.Add(tmp4);
                indexList.Add(tmp2);
            }
        }
    }

    public static Mesh CreateMesh(List<Vector3> vertexList, List<Vector2> uvList, List<int> indexList)
    {
        // Keeps the default 16-bit index format, so the grid must stay within 65535 vertices. For
        // example, 255 × 255 cells give 256² = 65536 vertices, one too many.
        Mesh work_mesh = new Mesh();
        work_mesh.vertices = vertexList.ToArray();
        work_mesh.uv = uvList.ToArray();
        work_mesh.triangles = indexList.ToArray();
        work_mesh.RecalculateNormals();
        work_mesh.RecalculateTangents();
        work_mesh.RecalculateBounds();
        return work_mesh;
    }

    public void SetTexture()
    {
        // Shows the generated ground texture in the UI image.
        TextureImage.texture = GroundTexture;
    }

    
}
