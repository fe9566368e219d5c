/*
 * Builds a single coloured terrain mesh from a diamond-square height map at startup. CreateTerrian
 * fills a square height grid, smooths it with a Gaussian filter and normalises each height against
 * the map's minimum and maximum. It then picks each vertex colour from a threshold table by
 * height. Start hands the mesh, laid out over 0..1 on x and z, to the filter, collider and
 * renderer. CreateMesh builds the same kind of grid, flat and without colours.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class TerrianGenerater : MonoBehaviour
{
    [SerializeField] private MeshFilter MeshFilter;
    [SerializeField] private MeshRenderer MeshRenderer;
    [SerializeField] private Material TerrianMaterial;
    [SerializeField] private MeshCollider MeshCollider;
    [SerializeField] private int SizeCorrection;
    [SerializeField] private float GaussianCorrection;
    /// <summary>
    /// Pairs a height threshold with a colour written in 0–255 units; CreateTerrian divides the
    /// chosen colour by 255.
    /// </summary>
    [SerializeField] List<Tuple<float, Color>> ColorList;

    private List<Vector3> VertexList;
    private List<Vector2> UvList;
    private List<int> IndexList;
    private List<Color> VertexColorList;

    /// <summary>
    /// Small mutable pair used for the colour table.
    /// </summary>
    private class Tuple<T, L>
    {
        public Tuple(T item1, L item2)
        {
            this.Item1 = item1;
            this.Item2 = item2;
        }
        public T Item1 { get; set; }
        public L Item2 { get; set; }
    }

    /// <summary>
    /// Thresholds are listed in ascending height order; CreateTerrian reverses them before use.
    /// </summary>
    public TerrianGenerater()
    {
        List<Tuple<float, Color>> list = new List<Tuple<float, Color>>();

        list.Add(new Tuple<float, Color>(0f, new Color(0f, 0f, 180f)));
        list.Add(new Tuple<float, Color>(0.08f, new Color(0f, 0f, 255f)));
        list.Add(new Tuple<float, Color>(0.12f, new Color(0f, 128f, 255f)));
        list.Add(new Tuple<float, Color>(0.17f, new Color(244f, 255f, 145f)));
        list.Add(new Tuple<float, Color>(0.2f, new Color(64f, 255f, 64f)));
        list.Add(new Tuple<float, Color>(0.3f, new Color(0f, 128f, 0f)));
        list.Add(new Tuple<float, Color>(0.5f, new Color(128f, 128f, 128f)));
        list.Add(new Tuple<float, Color>(0.7f, new Color(255f, 255f, 255f)));

        ColorList = list;
    }

    // Start is called before the first frame update
    void Start()
    {
        Mesh work_mesh = CreateTerrian();
        MeshFilter.mesh = work_mesh;
        MeshCollider.sharedMesh = work_mesh;
        MeshRenderer.material = TerrianMaterial;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private Mesh CreateTerrian()
    {
        // SizeCorrection sets the size of the diamond-square grid. The centre cell is preset to
        // 1.0 before generation, and the grid is treated as square, with LengthX used for both
        // axes.
        DiamondSquareAlgorithm.DiamondSquareCreator creator = new DiamondSquareAlgorithm.DiamondSquareCreator(SizeCorrection);
        int Length = creator.World.LengthX;
        creator.SetValue(creator.World.LengthX / 2, creator.World.LengthY / 2, 1.0f);
        creator.Create();
        creator.GaussianFilter(GaussianCorrection);

        float max, min;
        creator.GetMaxAndMin(out max, out min);
        // With a negative min, dis is the full height span. For min = -2 and max = 3, dis = 5, and
        // a raw value of 0.5 maps to (0.5 + 2) / 5 = 0.5.
        float dis = Mathf.Abs(min) + max;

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


        if(VertexColorList != null)
        {
            VertexColorList.Clear();
        }
        else
        {
            VertexColorList = new List<Color>();
        }

        // Reversed to descending order, so the first threshold at or below the value is the
        // highest band reached. For example, 0.25 skips 0.7, 0.5 and 0.3 and takes the 0.2 colour.
        ColorList.Reverse();

        for (int y = 0; y < Length; ++y)
        {
            for (int x = 0; x < Length; ++x)
            {
                float value = creator.World[x, y];
                value = (value + Mathf.Abs(min)) / dis;
                Debug.Log(string.Format("Value : {0}", value));
                // Vertices span 0 to (Length-1)/Length on x and z, so the mesh starts at the
                // transform's origin instead of being centred on it.
                VertexList.Add(new Vector3((1.0f / Length) * x, value, (1.0f / Length) * y));
                UvList.Add(new Vector2((1.0f / Length) * x, (1.0f / Length) * y));

                // Blue is the fallback when no threshold matches.
                Color col = Color.blue;
                foreach (var al in ColorList)
                {
                    if(al.Item1 <= value)
                    {
                        col = al.Item2;
                        col.r /= 255f;
                        col.g /= 255f;
                        col.b /= 255f;
                        break;
                    }
                }

                VertexColorList.Add(col);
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

        int numX = (Length - 1);
        int numY = (Length - 1);

        for (int loop_y = 0; loop_y < numY; ++loop_y)
        {
            for (int loop_x = 0; loop_x < numX; ++loop_x)
            {
                // Rows hold Length vertices, not Length + 1, because there is one vertex per
                // height sample. The triangle order matches the other grids.
                int tmp1 = loop_y * (Length) + loop_x;
                int tmp2 = tmp1 + 1;
                int tmp3 = (loop_y + 1) * (Length) + loop_x;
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
        // Meshes with more than 65535 vertices need 32-bit indices; smaller ones keep 16-bit.
        work_mesh.indexFormat = VertexList.Count > 65535 ? IndexFormat.UInt32 : IndexFormat.UInt16;
        work_mesh.vertices = VertexList.ToArray();
        work_mesh.uv = UvList.ToArray();
        work_mesh.triangles = IndexList.ToArray();
        work_mesh.colors = VertexColorList.ToArray();
        work_mesh.RecalculateNormals();
        work_mesh.RecalculateBounds();
        return work_mesh;
    }

    private Mesh CreateMesh()
    {
        // Builds a flat SizeCorrection × SizeCorrection vertex grid spanning 0 to (size-1)/size.
        // It uses the same two-triangle cells as CreateTerrian, without heights or colours.
        int sizeX = SizeCorrection;
        int sizeY = SizeCorrection;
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

        for (int y = 0; y < sizeX; ++y)
        {
            for (int x = 0; x < sizeY; ++x)
            {
                VertexList.Add(new Vector3((1.0f / sizeX) * x, 0, (1.0f / sizeY) * y));
                UvList.Add(new Vector2((1.0f / sizeX) * x, (1.0f / sizeY) * y));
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

        int numX = (sizeX - 1);
        int numY = (sizeY - 1);

        for(int y = 0; y < numY; ++y)
        {
            for(int x = 0; x < numX; ++x)
            {
                int tmp1 = y * sizeX + x;
                int tmp2 = tmp1 + 1;
                int tmp3 = (y + 1) * sizeX + x;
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
        work_mesh.indexFormat = VertexList.Count > 65535 ? IndexFormat.UInt32 : IndexFormat.UInt16;
        work_mesh.vertices = VertexList.ToArray();
        work_mesh.uv = UvList.ToArray();
        work_mesh.triangles = IndexList.ToArray();
        work_mesh.RecalculateNormals();
        work_mesh.RecalculateBounds();
        return work_mesh;
    }
}
