// Replacement for the MOBA camera asset: Moba_Camera with the game's Stop switch, and
// Moba_Camera_Boundaries keeping the boundaries added per type and the boundary-layer flag.
using System.Collections.Generic;
using UnityEngine;

public class Moba_Camera : MonoBehaviour
{
    public bool Stop;
}

public static class Moba_Camera_Boundaries
{
    public enum BoundaryType
    {
        cube,
        sphere,
        none,
    }

    public static string boundaryLayer = "MobaCameraBoundaryLayer";
    private static bool boundaryLayerExist = true;
    private static readonly Dictionary<BoundaryType, List<Moba_Camera_Boundary>> boundaries = new Dictionary<BoundaryType, List<Moba_Camera_Boundary>>();

    public static bool AddBoundary(Moba_Camera_Boundary boundary, BoundaryType type)
    {
        if (!boundaries.ContainsKey(type))
            boundaries[type] = new List<Moba_Camera_Boundary>();
        if (boundaries[type].Contains(boundary))
            return false;
        boundaries[type].Add(boundary);
        return true;
    }

    public static void SetBoundaryLayerExist(bool value)
    {
        boundaryLayerExist = value;
    }
}
