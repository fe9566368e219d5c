/*
 * Builds the objects a Unity scene would hold and writes their inspector values straight into
 * fields by reflection. Create adds one component and assigns name/value pairs to it.
 * CreateMeshObject gives the filter, collider and renderer trio that the terrain scripts are
 * handed, and the three factories combine these with fixed settings. Lifecycle messages are left
 * to callers, except SettingManager's Awake, which CreateTerrainController sends itself before the
 * controller exists.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// What a Unity scene holds: the objects, their components and the inspector values set on them.
public static class Scene
{
    /// <summary>
    /// fields alternates names and values, so an odd count throws IndexOutOfRangeException. An
    /// unknown name makes GetField return null and SetValue throw NullReferenceException, and a
    /// value of the wrong type makes SetValue throw ArgumentException.
    /// </summary>
    public static T Create<T>(GameObject obj, params object[] fields) where T : MonoBehaviour, new()
    {
        T component = obj.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(component, fields[i + 1]);
        }
        return component;
    }

    public static GameObject CreateMeshObject()
    {
        GameObject obj = new GameObject();
        obj.AddComponent<MeshFilter>();
        obj.AddComponent<MeshCollider>();
        obj.AddComponent<MeshRenderer>();
        return obj;
    }

    public static TerrainController CreateTerrainController(GameObject player)
    {
        Create<SettingManager>(new GameObject(), "Seed", 42, "HeightCoeff", 50f).gameObject.SendMessage("Awake");

        GameObject prefab = CreateMeshObject();
        prefab.AddComponent<TerrainSlave>();

        // With these values the tests expect a 3 x 3 block of chunks, each scaled 16 x 8 x 16 with
        // 17 x 17 vertices, and a 64 x 32 ground texture.
        return Create<TerrainController>(new GameObject(),
            "GenerateTerrainRange", 3, "ChankScaleX", 16, "ChankScaleZ", 16, "Height", 8f,
            "ParticleSizeX", 4f, "ParticleSizeY", 4f, "VertexNumX", 16, "VertexNumY", 16,
            "Persistance", 0.5f, "Octave", 4, "RoadBaseHeight", 0.45f, "RoadSlopeRange", 0.01f,
            "TerrainPrefab", prefab, "Player", player, "TextureSizeX", 64, "TextureSizeY", 32,
            "TextureImage", new GameObject().AddComponent<RawImage>(), "BaseMaterial", new Material());
    }

    public static PerlinNoiseTerrain CreatePerlinNoiseTerrain(TerrainController controller)
    {
        GameObject obj = CreateMeshObject();
        return Create<PerlinNoiseTerrain>(obj, "TerrainController", controller, "SizeX", 8, "SizeY", 8,
            "Seed", 7, "Persistance", 0.5f, "Octave", 3, "TerrianMaterial", new Material(),
            "MeshFilter", obj.GetComponent<MeshFilter>(), "MeshRenderer", obj.GetComponent<MeshRenderer>(),
            "MeshCollider", obj.GetComponent<MeshCollider>());
    }

    public static TerrianGenerater CreateTerrianGenerater(int sizeCorrection)
    {
        GameObject obj = CreateMeshObject();
        return Create<TerrianGenerater>(obj, "SizeCorrection", sizeCorrection, "GaussianCorrection", 1f,
            "TerrianMaterial", new Material(), "MeshFilter", obj.GetComponent<MeshFilter>(),
            "MeshRenderer", obj.GetComponent<MeshRenderer>(), "MeshCollider", obj.GetComponent<MeshCollider>());
    }
}
