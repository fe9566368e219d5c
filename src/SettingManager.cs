/*
 * Exposes a seed and height factor through a static Instance that each Awake overwrites.
 */
using UnityEngine;

public class SettingManager : MonoBehaviour
{
    public static SettingManager Instance;

    public int Seed;
    public float HeightCoeff;

    void Awake()
    {
        Instance = this;
    }
}
